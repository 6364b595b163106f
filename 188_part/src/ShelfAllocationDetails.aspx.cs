/*
 * Lets a user add, edit or delete one ShelfHire record from a popup window, with the record id
 * taken from the "id" query string. On first load, Page_Load fills the text boxes from the
 * database. It also builds dtMasterInfo, which holds one row per editable column with its control
 * ID and old value, and keeps it in ViewState so that later postbacks can compare old and new
 * values. A per-login role XML file then decides which buttons are enabled. Saving runs a
 * same-quarter duplicate check on the customer code, then UpdateMaster writes the row inside an
 * ODBC transaction, and LogEntry records the changed fields in a month-named audit table. On
 * success the page clicks a button in its opener window and closes itself.
 */
using CoreLogic;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.Odbc;
using System.Data.SqlClient;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Xml;
using cmGenDll;
using dlHelper;
using System.IO;
using System.Net;

public partial class ShelfAllocationDetails : System.Web.UI.Page
{
    #region Declaration
    private bool loginStatus = false;
    /// <summary>
    /// ODBC connection string, reloaded in Page_Load on every request; btnUpdate_Click depends on
    /// it being set, which holds because ASP.NET runs Page_Load before control click events.
    /// </summary>
    private string strConn;
    /// <summary>
    /// SQL Server connection string; btnDelete_Click opens a SqlConnection with it.
    /// </summary>
    private string strSqlConn;
    GenClass cmGen = new GenClass();
    AreaTree areaObj = new AreaTree();
    Export exp = new Export();
    string valuesBeforeOperation = "";
    /// <summary>
    /// Summary text built in btnUpdate_Click and btnDelete_Click and handed to
    /// areaObj.AddToAuditLog.
    /// </summary>
    string valuesAfterOperation = "";
    /// <summary>
    /// Page-level connection; btnUpdate_Click's finally block closes it if it is open.
    /// </summary>
    OdbcConnection con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
    string MDMID = string.Empty;
    string MDMClassification = string.Empty;
    string strCustomerId = string.Empty;
    /// <summary>
    /// One row per editable ShelfHire column: table, column, group key, the ID of the text box that
    /// shows it, the value loaded from the database, and the value read back at save time.
    /// Page_Load fills it on first load, ViewState carries it across postbacks, and UpdateMaster
    /// and btnDelete_Click reload it from there.
    /// </summary>
    DataTable dtMasterInfo = new DataTable();
    string strMDMAPPLICABLE = string.Empty;

    OdbcCommand cm;
    /// <summary>
    /// Taken from Session["LoginId"] in Page_Load; it names the role XML file and is written into
    /// LASTEDITEDBYID on insert.
    /// </summary>
    string strLoginId;
    bool IsActive;
    bool IsConSale;
    bool IsClosed;
    #endregion

    #region Controls
    /// <summary>
    /// Fields bound to the page markup. UpdateMaster finds the text boxes by ID through
    /// FindControl, so every ControlName stored in dtMasterInfo must match one of these IDs
    /// exactly.
    /// </summary>
    protected ScriptManager Scriptmanager1;
    protected Label lblMode;
    protected Label lblOutletName;
    protected TextBox txtOutletName;
    protected RequiredFieldValidator rfvName;
    protected Label lblOutletAddress;
    protected TextBox txtAddress;
    protected Label lblSelsalixCode;
    protected TextBox txtSelsalixCode;
    protected RequiredFieldValidator rfvPin;
    protected CompareValidator Comparevalidator3;
    protected Label lblOwnerName;
    protected TextBox txtOwnerName;
    protected Label lblSRName;
    protected TextBox txtSRName;
    protected Label lblEmailOfOutlet;
    protected TextBox txtEmailOfOutlet;
    protected RegularExpressionValidator RegularExpressionValidator1;
    protected Label lblLetterDated;
    protected TextBox txtLetterDt;
    protected AjaxControlToolkit.CalendarExtender CalendarExtender1;
    protected Label lblFromDt;
    protected TextBox txtFromDt;
    protected AjaxControlToolkit.CalendarExtender CalendarExtender2;
    protected Label lblToDate;
    protected TextBox txtToDt;
    protected RequiredFieldValidator rfvToDt;
    protected Label lblAmount;
    protected TextBox txtAmount;
    protected Label lblModeOfSet;
    protected TextBox txtModeOfSet;
    protected Label lblTimeForSet;
    protected TextBox txtTimeForSet;
    protected Label lblEmailId;
    protected TextBox txtMailId;
    protected RegularExpressionValidator RegularExpressionValidator2;
    protected Label lblEmailNAme;
    protected TextBox txtMailToName;
    protected Label lblCCEmailId;
    protected TextBox txtCCMailId;
    protected RegularExpressionValidator RegularExpressionValidator3;
    protected Label Label1;
    protected TextBox txtRemark;
    protected Label lblErrorMsg;
    protected Button btnFormName;
    protected Button btnUpdate;
    protected Button btnDelete;
    protected Button btnCancel;
    protected TextBox txtAreaID;
    protected ListBox lbNodes;
    protected AjaxControlToolkit.CalendarExtender CalendarExtender3;
    protected ValidationSummary ValidationSummary1;
    protected HtmlForm Form1;
    #endregion

    /// <summary>
    /// Runs on every request, including the postbacks that precede the button handlers. The first
    /// load prepares either edit mode (id given) or add mode, and every request reapplies the
    /// role-based button permissions and the no-cache headers.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        // Read before anything else, because the click handlers that run after Page_Load use these
        // values.
        strConn = ConfigurationSettings.AppSettings["connectionstring"];
        strSqlConn = ConfigurationSettings.AppSettings["SqlConnectionString"];
        OdbcConnection cn = new OdbcConnection(strConn);
        try
        {
            // The columns are added on every request. Only the first load adds rows and stores the
            // table; on postback the handlers replace this empty table with the ViewState copy.
            dtMasterInfo.Columns.Add("TableName");
            dtMasterInfo.Columns.Add("ColumnName");
            dtMasterInfo.Columns.Add("GroupId");
            dtMasterInfo.Columns.Add("ControlName");
            dtMasterInfo.Columns.Add("OldValue");
            dtMasterInfo.Columns.Add("NewValue");

            strLoginId = (string)Session["LoginId"];
            cn.Open();

            // Only the first GET populates the form. On postback the text boxes keep the user's
            // posted values, and those are what UpdateMaster reads back.
            if (!Page.IsPostBack)
            {
                // A non-empty id means edit mode; otherwise the page sets itself up to add a new
                // record.
                if (!string.IsNullOrEmpty(Request.QueryString["id"]))
                {
                    // Modify Condition
                    try
                    {
                        Session["ErrorLocation"] = "ShelfAllocationDetails ASPX.CS Class, Page_load Event";
                        Session["ErrorPosition"] = "Before OdbcConnection";
                        Session["ErrorPosition"] = "After OdbcConnection Open";

                        OdbcCommand cmdSelect = new OdbcCommand();
                        cmdSelect.Connection = cn;
                        // ODBC binds parameters by position to each "?"; the "@Id" name plays no
                        // part in binding.
                        cmdSelect.CommandText = "SELECT DISTINCT * FROM ShelfHire Where Id = ?";
                        cmdSelect.Parameters.AddWithValue("@Id", Request.QueryString["id"]);

                        OdbcDataReader oReader = cmdSelect.ExecuteReader();
                        Session["ErrorPosition"] = "After ExecuteReader";

                        // Only the first matching row is read. If no row matches, the text boxes
                        // stay empty and dtMasterInfo gets no rows, so a later save has no columns
                        // to write.
                        if (oReader.Read())
                        {
                            // The text box is set only for non-null values. The OldValue row uses
                            // ToString(), which gives "" for DBNull, so a null column and an empty
                            // box both count as "" and LogEntry sees no change between them.
                            if (oReader["OutletName"] != System.DBNull.Value) { txtOutletName.Text = oReader["OutletName"].ToString(); }
                            dtMasterInfo.Rows.Add("ShelfHire", "OutletName", "", "txtOutletName", oReader["OutletName"].ToString(), "");

                            // The code is left-padded with zeros to 15 characters, e.g. "12345"
                            // becomes "000000000012345". OldValue gets the same padding, so an
                            // untouched field compares equal to its NewValue at save time.
                            if (oReader["CustomerId"] != System.DBNull.Value) { txtSelsalixCode.Text = oReader["CustomerId"].ToString().PadLeft(15, '0'); }
                            dtMasterInfo.Rows.Add("ShelfHire", "CustomerId", "", "txtSelsalixCode", oReader["CustomerId"].ToString().PadLeft(15, '0'), "");
                            if (oReader["OwnerName"] != System.DBNull.Value) { txtOwnerName.Text = oReader["OwnerName"].ToString(); }
                            dtMasterInfo.Rows.Add("ShelfHire", "OwnerName", "", "txtOwnerName", oReader["OwnerName"].ToString(), "");
                            if (oReader["Address"] != System.DBNull.Value) { txtAddress.Text = oReader["Address"].ToString(); }
                            dtMasterInfo.Rows.Add("ShelfHire", "Address", "", "txtAddress", oReader["Address"].ToString(), "");
                             if (oReader["EMailIdOfOutlet"] != System.DBNull.Value) { txtEmailOfOutlet.Text = oReader["EMailIdOfOutlet"].ToString(); }
                            dtMasterInfo.Rows.Add("ShelfHire", "EMailIdOfOutlet", "", "txtEmailOfOutlet", oReader["EMailIdOfOutlet"].ToString(), "");

                            if (oReader["SRName"] != System.DBNull.Value) { txtSRName.Text = oReader["SRName"].ToString(); }
                            dtMasterInfo.Rows.Add("ShelfHire", "SRName", "", "txtSRName", oReader["SRName"].ToString(), "");

                            // Dates are shown using the DateTime's default ToString() formatting.
                            // LogEntry compares these strings as text, so an unchanged date
                            // matches only if the user keeps the text exactly as shown.
                            if (oReader["LetterDated"] != System.DBNull.Value) { txtLetterDt.Text = oReader["LetterDated"].ToString(); }
                            dtMasterInfo.Rows.Add("ShelfHire", "LetterDated", "", "txtLetterDt", oReader["LetterDated"].ToString(), "");
                            if (oReader["FromDate"] != System.DBNull.Value) { txtFromDt.Text = oReader["FromDate"].ToString(); }
                            dtMasterInfo.Rows.Add("ShelfHire", "FromDate", "", "txtFromDt", oReader["FromDate"].ToString(), "");
                            if (oReader["ToDate"] != System.DBNull.Value) { txtToDt.Text = oReader["ToDate"].ToString(); }
                            dtMasterInfo.Rows.Add("ShelfHire", "ToDate", "", "txtToDt", oReader["ToDate"].ToString(), "");
                           
                            if (oReader["ShelfHireAmt"] != System.DBNull.Value) { txtAmount.Text = oReader["ShelfHireAmt"].ToString(); }
                            dtMasterInfo.Rows.Add("ShelfHire", "ShelfHireAmt", "", "txtAmount", oReader["ShelfHireAmt"].ToString(), "");
                            if (oReader["ModeOfSettlement"] != System.DBNull.Value) { txtModeOfSet.Text = oReader["ModeOfSettlement"].ToString(); }
                            dtMasterInfo.Rows.Add("ShelfHire", "ModeOfSettlement", "", "txtModeOfSet", oReader["ModeOfSettlement"].ToString(), "");
                            if (oReader["TimeForSettlement"] != System.DBNull.Value) { txtTimeForSet.Text = oReader["TimeForSettlement"].ToString(); }
                            dtMasterInfo.Rows.Add("ShelfHire", "TimeForSettlement", "", "txtTimeForSet", oReader["TimeForSettlement"].ToString(), "");
                            if (oReader["L1EmailID"] != System.DBNull.Value) { txtMailId.Text = oReader["L1EmailID"].ToString(); }
                            dtMasterInfo.Rows.Add("ShelfHire", "L1EmailID", "", "txtMailId", oReader["L1EmailID"].ToString(), "");
                            if (oReader["L1Name"] != System.DBNull.Value) { txtMailToName.Text = oReader["L1Name"].ToString(); }
                            dtMasterInfo.Rows.Add("ShelfHire", "L1Name", "", "txtMailToName", oReader["L1Name"].ToString(), "");
                            if (oReader["L1CCEmailId"] != System.DBNull.Value) { txtCCMailId.Text = oReader["L1CCEmailId"].ToString(); }
                            dtMasterInfo.Rows.Add("ShelfHire", "L1CCEmailId", "", "txtCCMailId", oReader["L1CCEmailId"].ToString(), "");
                            if (oReader["Remark"] != System.DBNull.Value) { txtRemark.Text = oReader["Remark"].ToString(); }
                            dtMasterInfo.Rows.Add("ShelfHire", "Remark", "", "txtRemark", oReader["Remark"].ToString(), "");

                        }
                        // Here the delete button is only made visible; the role loop below decides
                        // whether it is enabled.
                        btnDelete.Visible = true;
                        lblMode.Text = "Update : " + txtOutletName.Text;

                        // Stores the snapshot of old values so the save and delete postbacks can
                        // diff against it.
                        ViewState["dtMasterInfo"] = dtMasterInfo;
                    }
                    catch (OdbcException oe)
                    {
                        // Only ODBC errors are handled here; any other exception goes to the outer
                        // catch, which also logs it.
                        exp.WriteToLog("ShelfAlocationDetails ASPX.CS Class, Page_load Event", oe.ToString());
                    }
                }
                else
                {
                    // Add mode: the same button is relabelled "Add". Each OldValue is "", so every
                    // field the user fills in later counts as a change in the audit log.
                    btnDelete.Visible = false;
                    btnUpdate.Text = "Add";
                    lblMode.Text = "Add: New ";
                    dtMasterInfo.Rows.Add("ShelfHire", "OutletName", "", "txtOutletName", "", "");
                    dtMasterInfo.Rows.Add("ShelfHire", "CustomerId", "", "txtSelsalixCode", "", "");
                    dtMasterInfo.Rows.Add("ShelfHire", "OwnerName", "", "txtOwnerName", "", "");
                    dtMasterInfo.Rows.Add("ShelfHire", "Address", "", "txtAddress", "", "");
                     dtMasterInfo.Rows.Add("ShelfHire", "EMailIdOfOutlet", "", "txtEmailOfOutlet", "", "");
                    dtMasterInfo.Rows.Add("ShelfHire", "SRName", "", "txtSRName", "", "");
                    dtMasterInfo.Rows.Add("ShelfHire", "LetterDated", "", "txtLetterDt", "", "");
                    dtMasterInfo.Rows.Add("ShelfHire", "FromDate", "", "txtFromDt", "", "");
                    dtMasterInfo.Rows.Add("ShelfHire", "ToDate", "", "txtToDt", "", "");
                    dtMasterInfo.Rows.Add("ShelfHire", "ShelfHireAmt", "", "txtAmount", "", "");
                    dtMasterInfo.Rows.Add("ShelfHire", "ModeOfSettlement", "", "txtModeOfSet", "", "");
                    dtMasterInfo.Rows.Add("ShelfHire", "TimeForSettlement", "", "txtTimeForSet", "", "");
                    dtMasterInfo.Rows.Add("ShelfHire", "L1EmailID", "", "txtMailId", "", "");
                    dtMasterInfo.Rows.Add("ShelfHire", "L1Name", "", "txtMailToName", "", "");
                    dtMasterInfo.Rows.Add("ShelfHire", "L1CCEmailId", "", "txtCCMailId", "", "");
                    dtMasterInfo.Rows.Add("ShelfHire", "Remark", "", "txtRemark", "", "");
                    
                    ViewState["dtMasterInfo"] = dtMasterInfo;
                }
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("ShelfAllocationDetails.aspx.cs :PageLoad ", ex.ToString());
        }
        finally
        {
            // The connection is closed whatever happened above.
            if (cn.State == System.Data.ConnectionState.Open)
            {
                cn.Close();
            }
        }

        #region UserAuthentication

        // Each login has its own role file under treeimgs, named from strLoginId. This block sits
        // after the try/finally, so a missing or malformed file makes an exception propagate out
        // of Page_Load.
        XmlTextReader currReader = new XmlTextReader(System.Web.HttpContext.Current.Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML"));
        currReader.WhitespaceHandling = WhitespaceHandling.None;
        // With no resolver, external resources referenced by the document are not fetched while it
        // loads.
        currReader.XmlResolver = null;
        XmlDocument currXML = new XmlDocument();
        currXML.Load(currReader);
        currReader.Close();
        XmlNode RootNode = currXML.DocumentElement;
        // Flattens the text content of the whole document into lbNodes, which is matched against
        // permission names below.
        AddWithChildren(RootNode, 1);
        
        
        // Each permission enables a button only when its text matches exactly. This loop only ever
        // sets Enabled to true; otherwise the buttons keep whatever state the markup gives them.
        foreach (ListItem lstTest in lbNodes.Items)
        {
            switch (lstTest.ToString())
            {
                case "Customer - Update":

                    // btnUpdate serves both modes, so the update permission counts only when an id
                    // is present and the add permission only when it is absent.
                    if (!string.IsNullOrEmpty(Request.QueryString["id"])) { btnUpdate.Enabled = true; }
                    break;
                case "Customer - Add":

                    if (string.IsNullOrEmpty(Request.QueryString["id"])) { btnUpdate.Enabled = true; }
                    break;
                case "Customer - Delete":

                    btnDelete.Enabled = true;
                    break;
            }
        }
        #endregion

        // Expiring the response in the past and sending no-cache stops the browser from reusing a
        // stale copy of the form.
        Response.Buffer = true;
        Response.ExpiresAbsolute = DateTime.Now.AddDays(-1d);
        Response.Expires = 0;
        Response.CacheControl = "no-cache";
    }

    /// <summary>
    /// Walks the XML tree depth first and adds each node's Value to lbNodes. Element and document
    /// nodes have a null Value, so only text-bearing nodes such as text, CDATA and comments are
    /// listed. Whitespace-only nodes never appear, because the reader drops them.
    /// </summary>
    private void AddWithChildren(XmlNode xnod, Int32 intLevel)
    {
        string strPadding = new string(' ', 2 * intLevel);
        string strText = xnod.Value;
        
        if (strText != null)
        {
            strText = strText;
            lbNodes.Items.Add(strText);
        }
        if (xnod.NodeType == XmlNodeType.Element)
        {
            XmlNamedNodeMap attrColl = xnod.Attributes;
            foreach (XmlNode attrib in attrColl)
            {
                
            }

            if (xnod.HasChildNodes)
            {
                // Children are visited in document order, one level deeper each time, so list
                // items follow the order of the text in the file.
                for (XmlNode xnodWorking = xnod.FirstChild; xnodWorking != null; xnodWorking = xnodWorking.NextSibling)
                {
                    AddWithChildren(xnodWorking, intLevel + 1);
                }
            }
        }
    }

    /// <summary>
    /// Save handler for both modes. It rejects a customer code already used by another ShelfHire
    /// record whose FromDate falls in the same PDate year and quarter. It then writes "logging in"
    /// and "logging out" audit entries around UpdateMaster. If lblErrorMsg ends up empty, the
    /// opener is refreshed and the popup closes.
    /// </summary>
    protected void btnUpdate_Click(object sender, EventArgs e)
    {
        // Defaults for add mode: log mode '0' and master id "0".
        string strmasterId = "0";
        char chrLogmode = '0';
        lblErrorMsg.Text = "";      
        Boolean valid = true;
        bool blnRecordUpdated = true;
        try
        {
            // QueryString lookups are case-insensitive, so "Id" here and "id" in Page_Load read
            // the same value.
            if (Request.QueryString["Id"] != "" && Request.QueryString["Id"] != null)
            {
                chrLogmode = '1';
                strmasterId = Request.QueryString["Id"];
                string strPageId = Request.QueryString["UId"];

            }

            // Check for duplication of CustomerId for the perticular quarter
            if (!string.IsNullOrEmpty(txtFromDt.Text.Trim()))
            {
                // Finds the year and quarter that contain the entered FromDate. If PDate has no
                // row for that date, Rows[0] below throws, and the outer catch shows the generic
                // error.
                string strCustomerdata = "select Year, Quarter from PDate where date = ? ";
                DataSet DsCustomerdata = new DataSet();
                DataSet DsRegisteryMasterData = new DataSet();
                OdbcConnection conCustomerdata = new OdbcConnection(strConn);
                if (conCustomerdata.State == ConnectionState.Open)
                {
                    conCustomerdata.Close();
                }
                conCustomerdata.Open();
                OdbcDataAdapter DaCustomerdata = new OdbcDataAdapter(strCustomerdata, conCustomerdata);
                DaCustomerdata.SelectCommand.Parameters.AddWithValue("@date", txtFromDt.Text.Trim());
                DaCustomerdata.Fill(DsCustomerdata);
                conCustomerdata.Close();
                DataTable DtPdate = DsCustomerdata.Tables[0];
                DataTable DtCustomerdata = new DataTable();
                DataTable DtRegisteryMasterData = new DataTable();
                DataSet DsRegisteryMasterDate = new DataSet();
                DataSet DsCustomerMasterData = new DataSet();

                conCustomerdata.Open();
                // Turns the year and quarter into the first and last PDate dates of that quarter
                // as dd-MMM-yyyy strings. These become the inclusive bounds of the duplicate
                // search.
                string strCustomerMasterData = "select Format(Min(Date),'dd-MMM-yyyy') as RegMinDate ,Format(Max(Date),'dd-MMM-yyyy') as RegMaxDate from PDate where year = '" + DtPdate.Rows[0]["Year"] + "' and Quarter = '" + DtPdate.Rows[0]["Quarter"] + "' ";
                DaCustomerdata = new OdbcDataAdapter(strCustomerMasterData, conCustomerdata);
                DaCustomerdata.Fill(DsRegisteryMasterDate);
                DtRegisteryMasterData = DsRegisteryMasterDate.Tables[0];

                if (chrLogmode == '0')
                {
                    // Add mode: every ShelfHire customer whose FromDate falls in that quarter is a
                    // possible duplicate.
                    strCustomerdata = "select CustomerId from ShelfHire where fromDate >= '" + DtRegisteryMasterData.Rows[0]["RegMinDate"] + "' and fromDate <= '" + DtRegisteryMasterData.Rows[0]["RegMaxDate"] + "'";
                    DaCustomerdata = new OdbcDataAdapter(strCustomerdata, conCustomerdata);
                    DaCustomerdata.Fill(DsCustomerMasterData);
                    DtCustomerdata = DsCustomerMasterData.Tables[0];
                    conCustomerdata.Close();
                }
                else if (chrLogmode == '1')
                {
                    // Update mode: the record being edited is excluded so it cannot match itself.
                    // If no row has that id, the subquery yields NULL, the comparison is never
                    // true and no rows come back.
                    strCustomerdata = "select CustomerId from ShelfHire where fromDate >= '" + DtRegisteryMasterData.Rows[0]["RegMinDate"] + "' and fromDate <= '" + DtRegisteryMasterData.Rows[0]["RegMaxDate"] + "' and id <> (select Id from ShelfHire where id=?)";
                    DaCustomerdata = new OdbcDataAdapter(strCustomerdata, conCustomerdata);
                    DaCustomerdata.SelectCommand.Parameters.AddWithValue("@id", strmasterId);
                    DaCustomerdata.Fill(DsCustomerMasterData);
                    DtCustomerdata = DsCustomerMasterData.Tables[0];
                    conCustomerdata.Close();
                }

                // Each stored CustomerId is compared numerically with the entered code; the first
                // match stops the loop.
                if (DtCustomerdata.Rows.Count > 0)
                {
                    string strCustomerId = string.Empty;

                    for (int intCounter = 0; intCounter < DtCustomerdata.Rows.Count; intCounter++)
                    {
                        // A 7-character entry is an ERP code and is first mapped to a CustomerId
                        // through PCustomer. Any other entry is parsed directly as a number.
                        string strnewZylemid = txtSelsalixCode.Text.Trim();

                        if (strnewZylemid.Length == 7)
                        {
                            string strQuery = "select CustomerId from PCustomer where ERPCode = '" + EscapeSql(strnewZylemid) + "'";
                            strCustomerId = Convert.ToString(cmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery));

                            // Comparing as Int64 ignores leading zeros, so a stored
                            // "000000000012345" matches an entered "12345".
                            if (Convert.ToInt64(DtCustomerdata.Rows[intCounter][0]) == Convert.ToInt64(strCustomerId))
                            {
                                lblErrorMsg.Text = "Duplicate selsalix code ";
                                txtSelsalixCode.Focus();
                                blnRecordUpdated = false;
                                // blnRecordUpdated = false skips the save. The error text stays in
                                // lblErrorMsg, which also keeps the finally block from closing the
                                // window.
                                break;
                            }
                        }
                        else
                        {
                            // An entry that is not a whole number makes Convert.ToInt64 throw
                            // here; the outer catch then shows the generic error and nothing is
                            // saved.
                            if (Convert.ToInt64(DtCustomerdata.Rows[intCounter][0]) == Convert.ToInt64(txtSelsalixCode.Text.Trim()))
                            {
                                lblErrorMsg.Text = "Duplicate selsalix code ";
                                txtSelsalixCode.Focus();
                                blnRecordUpdated = false;
                                break;
                            }
                        }
                    }
                }
            }
            else
            {
                // FromDate is required for the quarter lookup. Returning here still runs the
                // finally block, but the non-empty label keeps the window open.
                lblErrorMsg.Text = "From Date is required";
                return;
            }
            if (blnRecordUpdated) { lblErrorMsg.Text = ""; }

            // This requires Session["flagIsDiffImport"] to hold a bool. If it is missing, unboxing
            // null throws before anything is saved, and the outer catch shows the error.
            bool flagIsDiffImport = (bool)Session["flagIsDiffImport"];

            #region This block of code is for Logging
            // The "logging in" entry is written even when the duplicate check has just failed.
            if (chrLogmode == '0')
                WriteToSelsalixAuditLog("Logging in for Customer Add");
            else
                WriteToSelsalixAuditLog("Logging in for Customer Update");
            #endregion

            if (blnRecordUpdated)
            {
                // UpdateMaster returns false only when its own catch runs; it also sets
                // lblErrorMsg on failure.
                valid = UpdateMaster();
                // Session["valuesBeforeOperation"] is concatenated first; when it is null it adds
                // nothing. strmasterId is "0" in add mode.
                valuesAfterOperation = (string)Session["valuesBeforeOperation"] + " AFTER ShelfHire Id=" + strmasterId + ",Name=" + txtOutletName.Text + ",Address=" + txtAddress.Text + ",OwnerName=" + txtOwnerName.Text.Trim() + ",Amount=" + txtAmount.Text.Trim() +",EmailToName=" + txtMailToName.Text.Trim() + ",Email=" + txtMailId.Text.Trim();
                if (valid == true)
                {
                    // The success summary goes to the general audit log through areaObj, separate
                    // from the per-field entries LogEntry writes.
                    areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

                    #region This block of code is for Logging
                    if (chrLogmode == '0')
                        WriteToSelsalixAuditLog("Logging out for Shelf Hire Add");
                    else
                        WriteToSelsalixAuditLog("Logging out for Shelf Hire Update");
                    #endregion
                }
                else
                {
                    // On failure only a fixed error message is logged, not the field values.
                    areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Error while inset/update of Customer master", DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

                    #region This block of code is for Logging
                    if (chrLogmode == '0')
                        WriteToSelsalixAuditLog("Logging out for Shelf Hire Add with Exception.");
                    else
                        WriteToSelsalixAuditLog("Logging out for Shelf Hire Update with Exception.");
                    #endregion
                }
            }
            // Cleared on every path through the try, whether or not the record was saved.
            Session.Remove("valuesBeforeOperation");
        }
        catch (Exception ex)
        {
            exp.WriteToLog("ShelfAllocationDetails.aspx.cs:In btnUpdate_Click Function", ex.ToString());
            lblErrorMsg.Text = "Error while adding Shelf Hire details.";
        }
        finally
        {
            if (con.State == System.Data.ConnectionState.Open)
            {
                con.Close();
            }
            // An empty label is the success signal. The scripts click btnSelectedRecord in the
            // opener window and then close this popup; any failure above leaves a message and
            // keeps the popup open.
            if (lblErrorMsg.Text == "")
            {
                Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('btnSelectedRecord').click(); }</script>");
                Response.Write("<script language='javascript' type='text/javascript'> { self.window.close(); }</script>");
            }
        }
    }

    #region WriteToSelsalixAuditLog Function
    /// <summary>
    /// Writes one row to the monthly table SelsalixAuditLog_&lt;yyyyMM&gt; with only the
    /// description filled in; the before, after and operation columns stay empty. It runs as
    /// separate commands, outside any transaction in this page.
    /// </summary>
    private void WriteToSelsalixAuditLog(string ChangeDescription)
    {
        string strSQL = string.Empty;
        try
        {
            // Builds the table suffix on the database server: a four-digit year followed by a
            // two-digit month, so month 3 becomes "03".
            string yearmonth = cmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT CAST(YEAR(GetDate()) as char(4))  + '' + case when len(MONTH(GetDate())) = 2 then CAST(MONTH(GetDate()) as varchar) else LEFT('0' + CAST(MONTH(GetDate()) as varchar(2)),2) end");
            string recCount = cmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME ='SelsalixAuditLog_" + yearmonth + "'");
            // If the month's table does not exist yet, prCreateMonthWiseTables is called to create
            // it before the insert.
            if (recCount == "0")
            {
                strSQL = "exec prCreateMonthWiseTables 'SelsalixAuditLog'";
                cmGen.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strSQL);
            }

            // In add mode the Id query value is null; EscapeSql returns null, which concatenates
            // as nothing, so MasterId is stored as an empty string.
            strSQL = "insert into SelsalixAuditLog_" + yearmonth + "(UserId,MasterId,ChangeDateTime,ControlName,ChangeDescription,OperationType,BeforeValue,AfterValue,IpAddress,SessionId) values('" + Session["UserId"] + "','" + EscapeSql(Request.QueryString["Id"]) + "',getdate(),'" + EscapeSql(System.IO.Path.GetFileName(Request.Path)) + "','" + EscapeSql(ChangeDescription) + "','','','','" + Session["IPAddress"] + "','" + Session.SessionID + "')";
            cmGen.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strSQL);
        }
        catch (Exception ex)
        {
            // Failures are only logged and swallowed, so an audit error never stops the calling
            // save or delete.
            exp.WriteToLog("ShelfAllocationDetails ASPX.CS, WriteToSelsalixAuditLog function", ex.ToString());
        }
    }

    /// <summary>
    /// Same monthly-table logic, but also records master id, operation type and before/after
    /// values. LogEntry calls it with the diff strings it builds.
    /// </summary>
    private void WriteToSelsalixAuditLog(string ChangeDescription, string MasterId, string OldValue, string NewValue, string OperationType)
    {
        string strSQL = string.Empty;
        try
        {
            string yearmonth = cmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT CAST(YEAR(GetDate()) as char(4))  + '' + case when len(MONTH(GetDate())) = 2 then CAST(MONTH(GetDate()) as varchar) else LEFT('0' + CAST(MONTH(GetDate()) as varchar(2)),2) end");
            string recCount = cmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME ='SelsalixAuditLog_" + yearmonth + "'");
            if (recCount == "0")
            {
                strSQL = "exec prCreateMonthWiseTables 'SelsalixAuditLog'";
                cmGen.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strSQL);
            }

            strSQL = "insert into SelsalixAuditLog_" + yearmonth + "(UserId,MasterId,ChangeDateTime,ControlName,ChangeDescription,OperationType,BeforeValue,AfterValue,IpAddress,SessionId) values('" + Session["UserId"] + "','" + EscapeSql(MasterId) + "',getdate(),'" + EscapeSql(System.IO.Path.GetFileName(Request.Path)) + "','" + EscapeSql(ChangeDescription) + "','" + EscapeSql(OperationType) + "','" + EscapeSql(OldValue) + "','" + EscapeSql(NewValue) + "','" + Session["IPAddress"] + "','" + Session.SessionID + "')";
            cmGen.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strSQL);
        }
        catch (Exception ex)
        {
            exp.WriteToLog("ShelfAllocationDetails ASPX.CS, WriteToSelsalixAuditLog with Value function", ex.ToString());
        }
    }
    #endregion

    /// <summary>
    /// Doubles each single quote so the value stays inside a SQL string literal, e.g. can't becomes
    /// can''t. Null passes through unchanged.
    /// </summary>
    private string EscapeSql(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }

    /// <summary>
    /// Copies the current text box values into dtMasterInfo, builds one row per target table, and
    /// inserts or updates it in a single ODBC transaction together with an auditlog entry. After
    /// the commit it calls LogEntry. It returns false only when an exception occurs, after rolling
    /// back.
    /// </summary>
    private bool UpdateMaster()
    {
        string strSQL = string.Empty;
        bool valid = true;
        string strTableName = string.Empty;
        string strControlName = string.Empty;
        string strSaveQuery = string.Empty;
        DataSet DsColumnNames = new DataSet();
        DataTable DtColumn = new DataTable();
        string strColumnName = string.Empty;
        string strFields = string.Empty;
        string strFieldValues = string.Empty;
        string strLogInfo = string.Empty;
        string strUpdateInfo = string.Empty;
        string strColumnValue = string.Empty;
        string strnewzylemid = string.Empty;
        int intMasterId = 0;
        string strQuery = string.Empty;
        string strMasterId = string.Empty;
        string strSql = string.Empty;
        DataSet ds = new DataSet();
        string strQuery1 = string.Empty;
        string id = string.Empty;
        string value = string.Empty;
        DateTime dtCurrentDateTime;
        List<string> lstFieldValues = new List<string>();
        List<string> lstUpdateValues = new List<string>();
        OdbcCommand cdm = new OdbcCommand();
        OdbcTransaction transactionFlag = null;
        OdbcConnection cn = new OdbcConnection();
        cn.ConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];

        try
        {
            // Without the ViewState snapshot nothing is saved. valid stays true in this branch;
            // only the error label set below keeps the caller from closing the window.
            if (ViewState["dtMasterInfo"] != null)
            {
                dtMasterInfo = (DataTable)ViewState["dtMasterInfo"];

                // Each row's NewValue becomes the current text of its control. A row whose control
                // is not found or is not a TextBox keeps the NewValue it already had.
                for (int i = 0; i < dtMasterInfo.Rows.Count; i++)
                {
                    strControlName = dtMasterInfo.Rows[i]["ControlName"].ToString();
                    System.Web.UI.Control ctrlUpdate = FindControl(strControlName);
                    if (ctrlUpdate != null)
                    {
                        if (ctrlUpdate is TextBox)
                        {
                            System.Web.UI.WebControls.TextBox txtChanges = (System.Web.UI.WebControls.TextBox)ctrlUpdate;
                            dtMasterInfo.Rows[i]["NewValue"] = txtChanges.Text;
                        }
                    }
                }

                if (Request.QueryString["Id"] != "" && Request.QueryString["id"] != null)
                {
                    strMasterId = Request.QueryString["Id"].ToString();
                }
                else
                {
                    // Add mode: the new record's id comes from GetIntID over MAX(ID) and is bound
                    // to the ID column in the insert below.
                    strSql = "select MAX(ID) from ShelfHire";
                    intMasterId = cmGen.GetIntID(ConfigurationSettings.AppSettings["ConnectionString"], strSql, false);
                    strMasterId = Convert.ToString(intMasterId);
                }


                // Distinct table names from the snapshot; the rows built in Page_Load give just
                // ShelfHire.
                DataTable DtTableInfo = dtMasterInfo.DefaultView.ToTable(true, "TableName");
                for (int counter = 0; counter < DtTableInfo.Rows.Count; counter++)
                {
                    strTableName = DtTableInfo.Rows[counter][0].ToString().ToUpper();
                    // The name was upper-cased above. DataTable.Select compares strings
                    // case-insensitively unless CaseSensitive is set, so "SHELFHIRE" still matches
                    // the stored "ShelfHire" rows.
                    DataRow[] drMasterInfo = dtMasterInfo.Select("TableName = '" + strTableName + "'");
                    // The real column list comes from INFORMATION_SCHEMA, so DtColumn has one
                    // string column for every ShelfHire column, including ones the form does not
                    // edit.
                    strSql = "SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = N'" + strTableName + "'";
                    DataSet DsTableColumns = cmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strSql);

                    DtColumn = new DataTable();
                    DtColumn.TableName = strTableName;
                    for (int columncounter = 0; columncounter < DsTableColumns.Tables[0].Rows.Count; columncounter++)
                    {
                        DtColumn.Columns.Add(DsTableColumns.Tables[0].Rows[columncounter]["COLUMN_NAME"].ToString());
                    }

                    if (drMasterInfo.Length >= 1)
                    {
                        DataRow drFieldInfo = DtColumn.NewRow();
                        foreach (DataRow drFields in drMasterInfo)
                        {
                            strColumnName = drFields["ColumnName"].ToString();
                            // This throws if a ColumnName in dtMasterInfo is not a real table
                            // column. Table columns with no snapshot row stay DBNull, which reads
                            // back as "" and is skipped below.
                            drFieldInfo[strColumnName] = drFields["NewValue"].ToString();
                        }

                        DtColumn.Rows.Add(drFieldInfo);
                    }

                    DsColumnNames.Tables.Add(DtColumn);
                }

                cn.Open();
                // Every statement issued through cdm below, including the ERP lookup and the
                // auditlog insert, runs in this one transaction.
                transactionFlag = cn.BeginTransaction(IsolationLevel.ReadUncommitted);
                cdm.Connection = cn;
                cdm.Transaction = transactionFlag;

                for (int i = 0; i < DsColumnNames.Tables.Count; i++)
                {
                    for (int j = 0; j < DsColumnNames.Tables[i].Rows.Count; j++)
                    {
                        // Per-row accumulators are reset, because one command and one set of lists
                        // are reused for every table row.
                        strCustomerId = "";
                        strFields = string.Empty;
                        strFieldValues = string.Empty;
                        strUpdateInfo = string.Empty;
                        strLogInfo = "";
                        strQuery = "";
                        lstFieldValues.Clear();
                        lstUpdateValues.Clear();

                        for (int k = 0; k < DsColumnNames.Tables[i].Columns.Count; k++)
                        {
                            // The ID column always goes into the insert, bound to strMasterId. It
                            // is never added to the update's SET list, since the WHERE clause
                            // supplies the id.
                            if (DsColumnNames.Tables[i].TableName.ToUpper() == "SHELFHIRE" && DsColumnNames.Tables[i].Columns[k].ColumnName.ToUpper() == "ID")
                            {
                                strFields = strFields + DsColumnNames.Tables[i].Columns[k].ColumnName.ToUpper() + ",";
                                strFieldValues = strFieldValues + "?" + ",";
                                lstFieldValues.Add(strMasterId);
                                strLogInfo = strLogInfo + "Id : " + strMasterId + ",";
                            }
                            else if (DsColumnNames.Tables[i].Rows[j][k].ToString() != "")
                            {
                                // Empty values are skipped in both modes. In edit mode, clearing a
                                // text box therefore leaves the stored column unchanged rather
                                // than blanking it.
                                if (DsColumnNames.Tables[i].Columns[k].ColumnName.ToUpper() == "CUSTOMERID")
                                {
                                    strnewzylemid = DsColumnNames.Tables[i].Rows[j][k].ToString();
                                    if (strnewzylemid.Length == 7)
                                    {
                                        // A 7-character code is looked up as an ERP code inside
                                        // the transaction. If no PCustomer row matches,
                                        // Convert.ToString(null) gives "", and that empty value is
                                        // still written.
                                        strQuery1 = "select CustomerId from PCustomer where ERPCode = ?";
                                        cdm.CommandText = strQuery1;
                                        cdm.Parameters.Clear();
                                        cdm.Parameters.AddWithValue("@ERPCode", strnewzylemid);
                                        cdm.CommandTimeout = 0;
                                        strColumnValue = Convert.ToString(cdm.ExecuteScalar());
                                    }
                                    else
                                    {
                                        // Other codes are zero-padded to 15 characters, as in
                                        // Page_Load; a value loaded from the database is already
                                        // that length, so padding leaves it as is.
                                        strColumnValue = DsColumnNames.Tables[i].Rows[j][k].ToString().PadLeft(15, '0');
                                    }
                                }
                                else
                                {
                                    strColumnValue = DsColumnNames.Tables[i].Rows[j][k].ToString();
                                }
                                // The insert column list, its "?" placeholders and the update SET
                                // list are built in step. Each parameter list gets values in the
                                // same order as its placeholders.
                                strFields = strFields + DsColumnNames.Tables[i].Columns[k].ColumnName + ",";
                                strFieldValues = strFieldValues + "?" + ",";
                                lstFieldValues.Add(strColumnValue);
                                strLogInfo = strLogInfo + DsColumnNames.Tables[i].Columns[k].ColumnName + " : " + strColumnValue + ",";
                                strUpdateInfo = strUpdateInfo + DsColumnNames.Tables[i].Columns[k].ColumnName + " = ?" + ",";
                                lstUpdateValues.Add(strColumnValue);
                            }
                        }
                        // The edit timestamp is read from the database server's clock through a
                        // separate call.
                        dtCurrentDateTime = Convert.ToDateTime(cmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select getdate()"));
                        // These four columns are appended as inline literals without parameters,
                        // and only to the insert lists, so an update leaves them untouched.
                        strFields = strFields + "NotificationSendDate,NotificationSendFlag,LASTEDITDATE,LASTEDITEDBYID" + ",";
                        strFieldValues = strFieldValues + "'1900-01-01 00:00:00.000'" + ",'False','" + dtCurrentDateTime.ToString("yyyy-MM-dd HH:mm:ss") + "','" + strLoginId + "'" + ",";

                        if (strFields.Length > 0)
                        {
                            // Each builder ends with a trailing comma, which is removed here.
                            strFields = strFields.Substring(0, strFields.Length - 1);
                        }
                        if (strFieldValues.Length > 0)
                        {
                            strFieldValues = strFieldValues.Substring(0, strFieldValues.Length - 1);
                        }
                        if (strUpdateInfo.Length > 0)
                        {
                            strUpdateInfo = strUpdateInfo.Substring(0, strUpdateInfo.Length - 1);
                        }
                        if (strLogInfo.Length > 0)
                        {
                            strLogInfo = strLogInfo.Substring(0, strLogInfo.Length - 1);
                        }

                        strSaveQuery = string.Empty;
                        List<string> lstSaveValues = new List<string>();
                        // Edit mode builds an UPDATE whose values follow the SET placeholders,
                        // with the record id added last for the trailing "Id=?". Add mode builds
                        // an INSERT bound to lstFieldValues.
                        if (Request.QueryString["Id"] != "" && Request.QueryString["Id"] != null)
                        {
                            if (strUpdateInfo != "")
                            {
                                strSaveQuery = "Update " + DsColumnNames.Tables[i].TableName + " set " + strUpdateInfo + " where Id=?";
                                lstSaveValues.AddRange(lstUpdateValues);
                                lstSaveValues.Add(Request.QueryString["Id"].ToString());
                            }
                        }
                        else
                        {
                            if (strFields != "")
                            {
                                strSaveQuery = "Insert into " + DsColumnNames.Tables[i].TableName + " (" + strFields + ") Values(" + strFieldValues + ") ";
                                lstSaveValues.AddRange(lstFieldValues);
                            }
                        }

                        if (strSaveQuery != "")
                        {
                            cdm.CommandText = strSaveQuery;
                            cdm.CommandTimeout = 0;
                            cdm.Parameters.Clear();
                            for (int p = 0; p < lstSaveValues.Count; p++)
                            {
                                // ODBC ignores the "@p" names and binds by position, so the order
                                // of lstSaveValues is what counts.
                                cdm.Parameters.AddWithValue("@p" + p, lstSaveValues[p]);
                            }
                            cdm.ExecuteNonQuery();

                            if (strLogInfo != "")
                            {
                                // The same auditlog insert runs in both modes, and its text begins
                                // with "Insert" either way. It uses the same transaction, so a
                                // rollback also drops it.
                                strLogInfo = "Insert " + DsColumnNames.Tables[i].TableName + " through ShelfAllocationDetails page with values," + strLogInfo;
                                strSql = "insert into auditlog(SessionId,UserId,LogOfChanges,TimeOfChanges) values('" + Session.SessionID + "','" + Session["UserId"] + "',?,convert(varchar,getdate(),120))";

                                cdm.CommandText = strSql;
                                cdm.Parameters.Clear();
                                cdm.Parameters.AddWithValue("@LogOfChanges", strLogInfo);
                                cdm.ExecuteNonQuery();
                            }
                            strSaveQuery = string.Empty;
                        }
                    }
                }

                // The commit happens only after all table rows and their auditlog entries have
                // been written.
                transactionFlag.Commit();

                if (cn.State == ConnectionState.Open)
                {
                    cn.Close();
                }

                // Runs after the commit and outside the transaction. Passing "" as the operation
                // type makes LogEntry record "Update" in edit mode and "Insert" in add mode.
                LogEntry(dtMasterInfo, strMasterId, "");
                strSaveQuery = string.Empty;
            }
            else
            {
                lblErrorMsg.Text = "Error while updating data,please contact admin.";
            }
        }
        catch (Exception ex)
        {
            // The failing SQL text is logged next to the exception. transactionFlag is still null
            // if the failure came before BeginTransaction, so there is nothing to roll back.
            exp.WriteToLog("ShelfAllocationDetails ASPX.CS, UpdateMaster function", ex.ToString());
            exp.WriteToLog("ShelfAllocationDetails ASPX.CS, UpdateMaster function", strSaveQuery);
            valid = false;
            if (transactionFlag != null)
                transactionFlag.Rollback();
            lblErrorMsg.Text = "Error while updating data,please contact admin.";
        }
        return valid;
    }

    /// <summary>
    /// Builds before and after strings from dtMasterInfo and passes them to the detailed audit log.
    /// Each changed field is written as key:value, and fields are joined with ";". A table group
    /// appears as Name_U_[...] or Name_I_[...], and groups are joined with "&lt;&gt;". The key is
    /// GroupId when it is set and ColumnName otherwise.
    /// </summary>
    private void LogEntry(DataTable MasterData, string MasterId, string strOperationType)
    {
        string strOldValues = string.Empty;
        string strNewValues = string.Empty;

        try
        {
            DataView viewMasterData = MasterData.DefaultView;
            // Sorting by TableName keeps each table's rows together, so a change of name marks the
            // end of a group.
            viewMasterData.Sort = "TableName asc";
            DataTable distinctMasterData = viewMasterData.ToTable();


            string strNewValueString = "";
            string TableNameTemp = "";
            string strGroupName = "";
            string lstTableNameTemp = "";

            strOldValues = "";
            strNewValues = "";
            if (!string.IsNullOrEmpty(Request.QueryString["Id"]))
            {
                // Edit mode with no explicit operation type records old and new values for each
                // field that changed.
                if (strOperationType.Trim() == "")
                {
                    strOperationType = "Update";
                    for (int intCounter = 0; intCounter < distinctMasterData.Rows.Count; intCounter++)
                    {
                        strGroupName = distinctMasterData.Rows[intCounter]["TableName"].ToString().Trim();
                        // A new table name closes the previous group: its trailing ";" is dropped
                        // and the group is added with the _U_ tag.
                        if (TableNameTemp.Trim().ToUpper() != strGroupName.Trim().ToUpper() && !string.IsNullOrEmpty(TableNameTemp))
                        {
                            if (strOldValues.Length > 0)
                            {
                                strOldValues = strOldValues.Substring(0, strOldValues.Length - 1);
                                lstTableNameTemp = lstTableNameTemp + TableNameTemp + "_U_[" + strOldValues + "]<>";
                                strOldValues = "";
                            }
                            if (strNewValues.Length > 0)
                            {
                                strNewValues = strNewValues.Substring(0, strNewValues.Length - 1);
                                strNewValueString = strNewValueString + TableNameTemp + "_U_[" + strNewValues + "]<>";
                                strNewValues = "";
                            }

                        }
                        // Only fields whose trimmed old and new text differ are recorded. For
                        // example, OwnerName changed from A to B adds OwnerName:A to the before
                        // string and OwnerName:B to the after string.
                        if (distinctMasterData.Rows[intCounter]["OldValue"].ToString().Trim() != distinctMasterData.Rows[intCounter]["NewValue"].ToString().Trim())
                        {
                            if (distinctMasterData.Rows[intCounter]["GroupId"].ToString().Trim() != "")
                            {
                                strOldValues = strOldValues + distinctMasterData.Rows[intCounter]["GroupId"].ToString().Trim() + ":" + distinctMasterData.Rows[intCounter]["OldValue"].ToString().Trim() + ";";
                                strNewValues = strNewValues + distinctMasterData.Rows[intCounter]["GroupId"].ToString().Trim() + ":" + distinctMasterData.Rows[intCounter]["NewValue"].ToString().Trim() + ";";
                            }
                            else
                            {
                                strOldValues = strOldValues + distinctMasterData.Rows[intCounter]["ColumnName"].ToString().Trim() + ":" + distinctMasterData.Rows[intCounter]["OldValue"].ToString().Trim() + ";";
                                strNewValues = strNewValues + distinctMasterData.Rows[intCounter]["ColumnName"].ToString().Trim() + ":" + distinctMasterData.Rows[intCounter]["NewValue"].ToString().Trim() + ";";
                            }
                        }
                        TableNameTemp = strGroupName;
                    }

                    if (strOldValues.Length > 0)
                    {
                        // The last group is closed with the _I_ tag, unlike the _U_ used for the
                        // earlier groups above.
                        strOldValues = strOldValues.Substring(0, strOldValues.Length - 1);
                        lstTableNameTemp = lstTableNameTemp + TableNameTemp + "_I_[" + strOldValues + "]";
                    }
                    else if (lstTableNameTemp.Length >= 2)
                    {
                        // If the last group had no changes, the trailing "<>" left by the previous
                        // group is removed.
                        lstTableNameTemp = lstTableNameTemp.Substring(0, lstTableNameTemp.Length - 2);
                    }

                    if (strNewValues.Length > 0)
                    {
                        strNewValues = strNewValues.Substring(0, strNewValues.Length - 1);
                        strNewValueString = strNewValueString + TableNameTemp + "_I_[" + strNewValues + "]";
                    }
                    else if (strNewValueString.Length >= 2)
                    {
                        strNewValueString = strNewValueString.Substring(0, strNewValueString.Length - 2);
                    }
                }
                else
                {
                    // An explicit operation type such as "Delete" records only old values. On
                    // delete, NewValue still holds the "" stored on first load, so every non-empty
                    // old value differs and is listed.
                    strNewValues = "";
                    for (int intCounter = 0; intCounter < distinctMasterData.Rows.Count; intCounter++)
                    {
                        strGroupName = distinctMasterData.Rows[intCounter]["TableName"].ToString().Trim();
                        if (TableNameTemp.Trim().ToUpper() != strGroupName.Trim().ToUpper() && !string.IsNullOrEmpty(TableNameTemp))
                        {
                            if (strOldValues.Length > 0)
                            {
                                strOldValues = strOldValues.Substring(0, strOldValues.Length - 1);
                            }
                            // In this branch a group is added even when it is empty, giving e.g.
                            // ShelfHire_I_[].
                            lstTableNameTemp = lstTableNameTemp + TableNameTemp + "_I_[" + strOldValues + "]<>";
                            strOldValues = "";
                        }
                        if (distinctMasterData.Rows[intCounter]["OldValue"].ToString().Trim() != distinctMasterData.Rows[intCounter]["NewValue"].ToString().Trim())
                        {
                            if (distinctMasterData.Rows[intCounter]["GroupId"].ToString().Trim() != "")
                            {
                                strOldValues = strOldValues + distinctMasterData.Rows[intCounter]["GroupId"].ToString().Trim() + ":" + distinctMasterData.Rows[intCounter]["OldValue"].ToString().Trim() + ";";
                            }
                            else
                            {
                                strOldValues = strOldValues + distinctMasterData.Rows[intCounter]["ColumnName"].ToString().Trim() + ":" + distinctMasterData.Rows[intCounter]["OldValue"].ToString().Trim() + ";";
                            }
                        }
                        TableNameTemp = strGroupName;
                    }

                    if (strOldValues.Length > 0)
                    {
                        strOldValues = strOldValues.Substring(0, strOldValues.Length - 1);
                    }
                    lstTableNameTemp = lstTableNameTemp + TableNameTemp + "_I_[" + strOldValues + "]";
                }
            }

            else
            {
                // Add mode records only new values. Every OldValue is "", so each field the user
                // filled in appears.
                strOperationType = "Insert";
                strOldValues = "";
                for (int intCounter = 0; intCounter < distinctMasterData.Rows.Count; intCounter++)
                {
                    strGroupName = distinctMasterData.Rows[intCounter]["TableName"].ToString().Trim();
                    if (TableNameTemp.Trim().ToUpper() != strGroupName.Trim().ToUpper() && !string.IsNullOrEmpty(TableNameTemp))
                    {
                        if (strNewValues.Length > 0)
                        {
                            strNewValues = strNewValues.Substring(0, strNewValues.Length - 1);
                        }
                        strNewValueString = strNewValueString + TableNameTemp + "_I_[" + strNewValues + "]<>";
                        strNewValues = "";
                    }
                    if (distinctMasterData.Rows[intCounter]["OldValue"].ToString().Trim() != distinctMasterData.Rows[intCounter]["NewValue"].ToString().Trim())
                    {
                        if (distinctMasterData.Rows[intCounter]["GroupId"].ToString().Trim() != "")
                        {
                            strNewValues = strNewValues + distinctMasterData.Rows[intCounter]["GroupId"].ToString().Trim() + ":" + distinctMasterData.Rows[intCounter]["NewValue"].ToString().Trim() + ";";
                        }
                        else
                        {
                            strNewValues = strNewValues + distinctMasterData.Rows[intCounter]["ColumnName"].ToString().Trim() + ":" + distinctMasterData.Rows[intCounter]["NewValue"].ToString().Trim() + ";";
                        }
                    }
                    TableNameTemp = strGroupName;
                }

                if (strNewValues.Length > 0)
                {
                    strNewValues = strNewValues.Substring(0, strNewValues.Length - 1);
                }
                // The final group is always added here, so an insert always produces a non-empty
                // after string.
                strNewValueString = strNewValueString + TableNameTemp + "_I_[" + strNewValues + "]";
            }

            // The entry is skipped only when both strings are empty, which can happen only in the
            // update branch when no field changed.
            if (!string.IsNullOrEmpty(lstTableNameTemp) || !string.IsNullOrEmpty(strNewValueString))
            {
                WriteToSelsalixAuditLog("", MasterId, lstTableNameTemp, strNewValueString, strOperationType);
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("ShelfAllocationDetails ASPX.CS, LogEntry function", ex.ToString());
        }
    }

    /// <summary>
    /// Closes the popup through a script without saving, and drops the session summary text as the
    /// save handler does.
    /// </summary>
    protected void btnCancel_Click(object sender, EventArgs e)
    {
        Response.Write("<script language='javascript'> {self.window.close();} </script>");
        Session.Remove("valuesBeforeOperation");
    }

    /// <summary>
    /// Deletes the ShelfHire row named by the Id query value inside an ODBC transaction, writing
    /// audit entries before and after. The popup then closes and refreshes its opener.
    /// </summary>
    protected void btnDelete_Click(object sender, EventArgs e)
    {
        OdbcConnection connection = null;
        OdbcCommand cmdDelete = null;
        OdbcTransaction transaction = null;

        try
        {
            Session["ErrorLocation"] = "ShelfAllocationDetails ASPX.CS Class, btnDelete_Click Event";
            Session["ErrorPosition"] = "Before OdbcConnection";
            connection = new OdbcConnection();
            connection.ConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            connection.Open();
            Session["ErrorPosition"] = "After OdbcConnection";
            cmdDelete = new OdbcCommand();
            transaction = connection.BeginTransaction();
            Session["ErrorPosition"] = "After BeginTransaction";
            cmdDelete.Connection = connection;
            cmdDelete.Transaction = transaction;
            string strDelete;
            SqlConnection MdmConnection = new SqlConnection(strSqlConn);
            MdmConnection.Open();

            // The "logging in" entry is written before the delete runs, through separate commands
            // outside this transaction.
            WriteToSelsalixAuditLog("Logging in for Shelf Hire Delete");
            strDelete = "DELETE FROM ShelfHire WHERE id= ?";

            valuesAfterOperation = "After Deleted Record From ShelfHire with Id " + Request.QueryString["Id"];

            cmdDelete.CommandText = strDelete;
            // A missing Id is bound as "", so the delete matches no rows and raises no error.
            cmdDelete.Parameters.AddWithValue("@Id", Request.QueryString["Id"] ?? "");
            cmdDelete.ExecuteNonQuery();

            areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
            transaction.Commit();
            // The snapshot from first load still has NewValue "" everywhere, so LogEntry's delete
            // branch records every non-empty old value.
            dtMasterInfo = (DataTable)ViewState["dtMasterInfo"];
            LogEntry(dtMasterInfo, Request.QueryString["Id"], "Delete");
            WriteToSelsalixAuditLog("Logging out for Shelf Hire Delete");
        }
        catch (OdbcException ex)
        {
            // Only ODBC errors are caught here; any other exception propagates after the finally
            // block runs.
            exp.WriteToLog("ShelfAllocationDetails ASPX.CS Class, btnDelete_Click Event", ex.ToString());
            if (transaction != null)
            {
                transaction.Rollback();
            }
            #region This block of code is for Logging
            WriteToSelsalixAuditLog("Logging out for Shelf Hire Delete with Exception");
            #endregion

            // lblErrorMsg is not set here, so after this message the closing script below is also
            // written.
            Response.Write("Can't Delete Record !" + ex.Message.ToString());
        }
        finally
        {
            // The connection is closed on every path, and the session summary text is cleared on
            // every path.
            if (connection.State == System.Data.ConnectionState.Open)
            {
                connection.Close();
            }
            Session.Remove("valuesBeforeOperation");
        }
        if (lblErrorMsg.Text == "")
        {
            // Refreshes the opener through its btnSelectedRecord button and closes the popup in
            // one script.
            Response.Write("<script language='javascript'> {window.opener.document.getElementById('btnSelectedRecord').click();self.window.close();} </script>");
        }
    }
}
