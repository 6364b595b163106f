/*
 * Edits one ShelfHire row in a popup window and keeps an audit trail of the change. On first load
 * with an id in the query string, the page reads the row into text boxes. It also records each
 * column's original text in dtMasterInfo, which is kept in ViewState. Without an id, the page
 * seeds the same table with empty old values for add mode. Every request reads a per-login role
 * XML file into lbNodes, and its entries enable the save and delete buttons. On save,
 * btnUpdate_Click rejects a customer code already used in the same PDate quarter. UpdateMaster
 * then copies text box values into the table's NewValue column, runs one insert or update inside a
 * transaction, and LogEntry writes an old/new summary to a monthly audit table; delete follows the
 * same logging path, and both success paths refresh the opener window and close the popup.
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
using System.Data.SqlClient;
using System.Xml;
using System.IO;
using System.Collections.Generic;

public partial class ShelfAllocationDetails : System.Web.UI.Page
{
    #region "Declarations"
    /// <summary>
    /// Helper used for scalar lookups, ID generation, column-schema reads and statement execution,
    /// each against the ConnectionString app setting.
    /// </summary>
    GenClass cmGen = new GenClass();
    /// <summary>
    /// Only used here to call AddToAuditLog with a summary text after a save or a delete.
    /// </summary>
    AreaTree areaObj = new AreaTree();
    /// <summary>
    /// Receives exception text through WriteToLog. No handler in this page rethrows after logging,
    /// so failures show only in that log and in lblErrorMsg or Response output.
    /// </summary>
    Export exp = new Export();
    private string valuesBeforeOperation = "";
    /// <summary>
    /// Holds the summary text handed to AddToAuditLog after a save or delete. It is a page field,
    /// so it lives for one request only.
    /// </summary>
    private string valuesAfterOperation = "";
    /// <summary>
    /// Checked and closed in the finally block of btnUpdate_Click.
    /// </summary>
    private OdbcConnection con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
    private String MDMID = string.Empty;
    private String MDMClassification = string.Empty;
    /// <summary>
    /// Reset for every row in UpdateMaster and holds the raw CustomerId text while its stored form
    /// is worked out.
    /// </summary>
    private string strCustomerId = string.Empty;
    /// <summary>
    /// One row per editable field, with columns TableName, ColumnName, GroupId, ControlName,
    /// OldValue and NewValue. Page_Load rebuilds the columns on every request, but rows are added
    /// only on the first load. The filled table is then stored in ViewState, and postback handlers
    /// read it back from there.
    /// </summary>
    DataTable dtMasterInfo = new DataTable();
    private bool loginStatus;
    string strMDMAPPLICABLE = string.Empty;
    #endregion
    /// <summary>
    /// Read from the connectionstring app setting in Page_Load and used by the quarter checks in
    /// btnUpdate_Click.
    /// </summary>
    private string strConn;
    /// <summary>
    /// Used only by btnDelete_Click, which opens a SqlConnection on it and disposes it in its
    /// finally block.
    /// </summary>
    private string strSqlConn;

    /// <summary>
    /// UpdateMaster and btnDelete_Click declare local variables of the same name, which hide this
    /// field inside those methods.
    /// </summary>
    private OdbcCommand cm;
    /// <summary>
    /// Taken from Session on every load. It names the role XML file and is written as
    /// LASTEDITEDBYID on inserts.
    /// </summary>
    private string strLoginId;
    private bool IsActive;
    private bool IsConSale;
    private bool IsClosed;


    #region "Events"
    /// <summary>
    /// Runs on every request. The database block fills the form only on the first GET. The
    /// role-file block and the no-cache headers after it run on postbacks as well.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        // AppSettings is a NameValueCollection, whose lookups ignore case, so this key reads the
        // same entry as the ConnectionString key used elsewhere in the page.
        strConn = System.Configuration.ConfigurationSettings.AppSettings["connectionstring"];
        strSqlConn = System.Configuration.ConfigurationSettings.AppSettings["SqlConnectionString"];

        OdbcConnection Conn = new OdbcConnection(strConn);
        try
        {
            // The columns must exist on every request because dtMasterInfo is a fresh field each
            // time. Rows added below must follow this column order.
            dtMasterInfo.Columns.Add("TableName");
            dtMasterInfo.Columns.Add("ColumnName");
            dtMasterInfo.Columns.Add("GroupId");
            dtMasterInfo.Columns.Add("ControlName");
            dtMasterInfo.Columns.Add("OldValue");
            dtMasterInfo.Columns.Add("NewValue");
            // If the session has expired this is null. The role file path below then becomes just
            // "RoleAccess.XML" under treeimgs.
            strLoginId = (string)(this.Session["LoginId"]);
            Conn.Open();
            // Loading only on the first request keeps the user's typed values on postback.
            // Reloading here would overwrite them before the click handlers read the text boxes.
            if (!this.IsPostBack)
            {
                // An id in the query string means edit mode; its absence means add mode.
                if (!string.IsNullOrEmpty(Request.QueryString["id"]))
                {
                    try
                    {
                        // These Session keys mark how far the handler got. The two ErrorPosition
                        // writes happen back to back, so only the second value survives.
                        Session["ErrorLocation"] = "ShelfAllocationDetails ASPX.CS Class, Page_load Event";
                        Session["ErrorPosition"] = "Before OdbcConnection";
                        Session["ErrorPosition"] = "After OdbcConnection Open";
                        OdbcCommand Cm = new OdbcCommand();
                        Cm.Connection = Conn;
                        // ODBC binds ? placeholders by position, so the "@Id" name given below
                        // does not matter; only the order of added parameters does.
                        Cm.CommandText = "SELECT DISTINCT * FROM ShelfHire Where Id = ?";
                        Cm.Parameters.AddWithValue("@Id", Request.QueryString["id"]);
                        OdbcDataReader dr = Cm.ExecuteReader();
                        Session["ErrorPosition"] = "After ExecuteReader";
                        // Only the first matching row is read. If no row matches, no dtMasterInfo
                        // rows are added, the empty table still goes to ViewState, and a later
                        // save builds no statement.
                        if (dr.Read())
                        {
                            if (dr["OutletName"] != System.DBNull.Value)
                            {
                                txtOutletName.Text = dr["OutletName"].ToString();
                            }
                            // The row is added whether or not the column is null.
                            // DBNull.ToString() gives an empty string, so a null column records an
                            // empty OldValue, which matches the empty text box.
                            dtMasterInfo.Rows.Add("ShelfHire", "OutletName", "", "txtOutletName", dr["OutletName"].ToString(), "");

                            if (dr["CustomerId"] != System.DBNull.Value)
                            {
                                // The code is left-padded with zeros to 15 characters, so "1234"
                                // shows as "000000000001234". The same padded text is recorded as
                                // OldValue on the next row, so an unchanged code compares equal in
                                // LogEntry.
                                txtSelsalixCode.Text = dr["CustomerId"].ToString().PadLeft(15, '0');
                            }
                            dtMasterInfo.Rows.Add("ShelfHire", "CustomerId", "", "txtSelsalixCode", dr["CustomerId"].ToString().PadLeft(15, '0'), "");
                            if (dr["OwnerName"] != System.DBNull.Value)
                            {
                                txtOwnerName.Text = dr["OwnerName"].ToString();
                            }
                            dtMasterInfo.Rows.Add("ShelfHire", "OwnerName", "", "txtOwnerName", dr["OwnerName"].ToString(), "");

                            if (dr["Address"] != System.DBNull.Value)
                            {
                                txtAddress.Text = dr["Address"].ToString();
                            }
                            dtMasterInfo.Rows.Add("ShelfHire", "Address", "", "txtAddress", dr["Address"].ToString(), "");
                            if (dr["EMailIdOfOutlet"] != System.DBNull.Value)
                            {
                                txtEmailOfOutlet.Text = dr["EMailIdOfOutlet"].ToString();
                            }
                            dtMasterInfo.Rows.Add("ShelfHire", "EMailIdOfOutlet", "", "txtEmailOfOutlet", dr["EMailIdOfOutlet"].ToString(), "");

                            if (dr["SRName"] != System.DBNull.Value)
                            {
                                txtSRName.Text = dr["SRName"].ToString();
                            }
                            dtMasterInfo.Rows.Add("ShelfHire", "SRName", "", "txtSRName", dr["SRName"].ToString(), "");
                            if (dr["LetterDated"] != System.DBNull.Value)
                            {
                                // The text box and OldValue both take whatever ToString gives for
                                // this column's type. LogEntry compares the edited text against
                                // exactly that form.
                                txtLetterDt.Text = dr["LetterDated"].ToString();
                            }
                            dtMasterInfo.Rows.Add("ShelfHire", "LetterDated", "", "txtLetterDt", dr["LetterDated"].ToString(), "");

                            if (dr["FromDate"] != System.DBNull.Value)
                            {
                                txtFromDt.Text = dr["FromDate"].ToString();
                            }
                            dtMasterInfo.Rows.Add("ShelfHire", "FromDate", "", "txtFromDt", dr["FromDate"].ToString(), "");
                            if (dr["ToDate"] != System.DBNull.Value)
                            {
                                txtToDt.Text = dr["ToDate"].ToString();
                            }
                            dtMasterInfo.Rows.Add("ShelfHire", "ToDate", "", "txtToDt", dr["ToDate"].ToString(), "");

                            if (dr["ShelfHireAmt"] != System.DBNull.Value)
                            {
                                txtAmount.Text = dr["ShelfHireAmt"].ToString();
                            }
                            dtMasterInfo.Rows.Add("ShelfHire", "ShelfHireAmt", "", "txtAmount", dr["ShelfHireAmt"].ToString(), "");

                            if (dr["ModeOfSettlement"] != System.DBNull.Value)
                            {
                                txtModeOfSet.Text = dr["ModeOfSettlement"].ToString();
                            }
                            dtMasterInfo.Rows.Add("ShelfHire", "ModeOfSettlement", "", "txtModeOfSet", dr["ModeOfSettlement"].ToString(), "");

                            if (dr["TimeForSettlement"] != System.DBNull.Value)
                            {
                                txtTimeForSet.Text = dr["TimeForSettlement"].ToString();
                            }
                            dtMasterInfo.Rows.Add("ShelfHire", "TimeForSettlement", "", "txtTimeForSet", dr["TimeForSettlement"].ToString(), "");
                            if (dr["L1EmailID"] != System.DBNull.Value)
                            {
                                txtMailId.Text = dr["L1EmailID"].ToString();
                            }
                            dtMasterInfo.Rows.Add("ShelfHire", "L1EmailID", "", "txtMailId", dr["L1EmailID"].ToString(), "");
                            if (dr["L1Name"] != System.DBNull.Value)
                            {
                                txtMailToName.Text = dr["L1Name"].ToString();
                            }
                            dtMasterInfo.Rows.Add("ShelfHire", "L1Name", "", "txtMailToName", dr["L1Name"].ToString(), "");

                            if (dr["L1CCEmailId"] != System.DBNull.Value)
                            {
                                txtCCMailId.Text = dr["L1CCEmailId"].ToString();
                            }
                            dtMasterInfo.Rows.Add("ShelfHire", "L1CCEmailId", "", "txtCCMailId", dr["L1CCEmailId"].ToString(), "");
                            if (dr["Remark"] != System.DBNull.Value)
                            {
                                txtRemark.Text = dr["Remark"].ToString();
                            }
                            dtMasterInfo.Rows.Add("ShelfHire", "Remark", "", "txtRemark", dr["Remark"].ToString(), "");
                        }
                        // The delete button is shown in edit mode even when no row was found.
                        btnDelete.Visible = true;
                        lblMode.Text = "Update : " + txtOutletName.Text;
                        // ViewState carries the table to the postback, where UpdateMaster and
                        // btnDelete_Click cast it back to a DataTable.
                        ViewState["dtMasterInfo"] = dtMasterInfo;
                    }
                    catch (OdbcException oe)
                    {
                        // Only ODBC errors are caught here; any other exception falls through to
                        // the outer catch.
                        this.exp.WriteToLog("ShelfAlocationDetails ASPX.CS Class, Page_load Event", oe.ToString());
                    }
                }
                else
                {
                    // Add mode: the button caption becomes Add, and the same sixteen field rows
                    // are seeded with empty old values. LogEntry will then treat every non-empty
                    // field as changed.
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
        catch (Exception oi)
        {
            // Logs errors from the database block. The connection is still closed in finally, and
            // the role-file block below still runs.
            this.exp.WriteToLog("ShelfAllocationDetails.aspx.cs :PageLoad ", oi.ToString());
        }
        finally
        {
            // The connection is closed only if Open succeeded, so a failed Open does not make
            // Close run.
            if (Conn.State == System.Data.ConnectionState.Open)
            {
                Conn.Close();
            }
        }

        // This read sits outside the try/catch above. A missing or malformed role file therefore
        // propagates out of Page_Load.
        XmlTextReader read = new XmlTextReader(Context.Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML"));

        read.WhitespaceHandling = WhitespaceHandling.None;
        // With no resolver, external DTDs and entities referenced by the file are not fetched.
        read.XmlResolver = null;

        //do a preliminary load of the XML file into a XmlDocument
        XmlDocument doc1 = new XmlDocument();
        doc1.Load(read);
        read.Close();

        //the root node of our treeview is the root node of our XmlDocument

        XmlNode nod = doc1.DocumentElement;

        //we call our custom recursive function to load all the node data
        // and all the node's children nodes
        AddWithChildren(nod, 1);
        // Each entry text from the role file is matched against fixed permission names. This loop
        // only ever sets Enabled to true, so a button stays in whatever state the markup gives it
        // unless a matching entry exists.
        foreach (ListItem li in lbNodes.Items)
        {
            switch (li.ToString())
            {
                // The update permission enables btnUpdate only in edit mode, and the add
                // permission only when no id is present. The one button therefore serves both
                // modes under separate rights.
                case "Customer - Update":
                    if (!string.IsNullOrEmpty(Request.QueryString["id"]))
                    {
                        btnUpdate.Enabled = true;
                    }
                    break;

                case "Customer - Add":
                    if (string.IsNullOrEmpty(Request.QueryString["id"]))
                    {
                        btnUpdate.Enabled = true;
                    }
                    break;

                // The delete permission applies regardless of mode.
                case "Customer - Delete":
                    btnDelete.Enabled = true;
                    break;
            }
        }

        // These headers stop browsers and proxies from reusing a cached copy. The page contains
        // live record data and one-time popup scripts.
        Response.Buffer = true;
        Response.ExpiresAbsolute = System.DateTime.Now.AddDays(-1d);
        Response.Expires = 0;
        Response.CacheControl = "no-cache";
    }

    /// <summary>
    /// Walks the XML tree depth-first and adds the Value of every node that has one to lbNodes.
    /// Elements have a null Value, so for a document like &lt;a&gt;&lt;b&gt;Customer -
    /// Add&lt;/b&gt;&lt;/a&gt; only the text "Customer - Add" is added.
    /// </summary>
    void AddWithChildren(XmlNode xnod, int intLevel)
    {
        XmlNode xn;
        string myString = xnod.Value;


        string newPath = myString;

        if (newPath != null)
        {
            myString = newPath;
            lbNodes.Items.Add(myString);
        }

        // Only element nodes are descended into. Text nodes carry the values but have no children
        // here.
        if (xnod.NodeType == XmlNodeType.Element)
        {
            if (xnod.HasChildNodes)
                for (xn = xnod.FirstChild; xn != null; xn = xn.NextSibling)
                    AddWithChildren(xn, intLevel + 1);
        }
    }
    /// <summary>
    /// Save handler for both add and edit. It requires a From date, rejects a customer code already
    /// used in that date's PDate quarter, writes audit markers, and calls UpdateMaster. It then
    /// closes the popup if no error text was set.
    /// </summary>
    protected void btnUpdate_Click(object sender, EventArgs e)
    {
        // Stays "0" in add mode, so the audit summary built below reads Id=0 for a new record.
        string code = "0";
        char addEditMode = '0';
        lblErrorMsg.Text = "";
        bool lSave = true;
        bool lsavenext = true;

        try
        {
            // Both the empty and null cases must be excluded. QueryString returns null when the
            // key is absent.
            if (Request.QueryString["Id"] != "" && Request.QueryString["Id"] != null)
            {
                addEditMode = '1';
                code = Request.QueryString["Id"];
            }

            // An empty From date sets an error and returns. The finally block still runs, sees the
            // message, and leaves the popup open.
            if (!string.IsNullOrEmpty(txtFromDt.Text.Trim()))
            {
                //To check Duplicate Selsalix ERP Code for selected Quarter
                string strco = "select Year, Quarter from PDate where date = ? ";
                DataSet dsco = new DataSet();
                OdbcConnection Conn = new OdbcConnection(strConn);
                if (Conn.State == System.Data.ConnectionState.Open)
                {
                    Conn.Close();
                }
                Conn.Open();
                OdbcDataAdapter da = new OdbcDataAdapter(strco, Conn);
                da.SelectCommand.Parameters.AddWithValue("@Date", txtFromDt.Text.Trim());
                da.Fill(dsco);
                Conn.Close();
                DataTable dtupdt = dsco.Tables[0];
                DataTable dtable = new DataTable();
                DataTable dtall1 = new DataTable();
                DataSet dso = new DataSet();
                DataSet dso1 = new DataSet();
                Conn.Open();
                // Turns the year and quarter into the first and last dates of that quarter. These
                // bound the duplicate search below.
                strco = "select Format(Min(Date),'dd-MMM-yyyy') as RegMinDate ,Format(Max(Date),'dd-MMM-yyyy') as RegMaxDate from PDate where year = '" + dtupdt.Rows[0]["Year"].ToString() + "' and Quarter = '" + dtupdt.Rows[0]["Quarter"].ToString() + "' ";
                da = new OdbcDataAdapter(strco, Conn);
                da.Fill(dso1);
                dtall1 = dso1.Tables[0];
                // Add mode checks every ShelfHire row whose From date falls in the quarter. Edit
                // mode excludes the row being edited, so saving an unchanged record does not match
                // itself.
                if (addEditMode == '0')
                {
                    strco = "select CustomerId from ShelfHire where fromDate >= '" + dtall1.Rows[0]["RegMinDate"].ToString() + "' and fromDate <= '" + dtall1.Rows[0]["RegMaxDate"].ToString() + "'";
                    da = new OdbcDataAdapter(strco, Conn);
                    da.Fill(dso);
                    dtable = dso.Tables[0];
                    Conn.Close();
                }
                else
                {
                    strco = "select CustomerId from ShelfHire where fromDate >= '" + dtall1.Rows[0]["RegMinDate"].ToString() + "' and fromDate <= '" + dtall1.Rows[0]["RegMaxDate"].ToString() + "' and id <> (select Id from ShelfHire where id=?)";
                    da = new OdbcDataAdapter(strco, Conn);
                    da.SelectCommand.Parameters.AddWithValue("@Id", code);
                    da.Fill(dso);
                    dtable = dso.Tables[0];
                    Conn.Close();
                }

                // Compares each CustomerId found in the quarter with the code typed by the user,
                // stopping at the first match.
                if (dtable.Rows.Count > 0)
                {
                    string value = string.Empty;
                    for (int p = 0; p < dtable.Rows.Count; p++)
                    {
                        String erpCode = txtSelsalixCode.Text.Trim();
                        // A 7-character entry is taken as an ERPCode and mapped to its PCustomer
                        // CustomerId; any other length is parsed directly. For example,
                        // "000000000001234" parses to 1234 and matches a stored 1234. A
                        // non-numeric entry makes Convert.ToInt64 throw, which lands in the outer
                        // catch. The lookup runs once per row of dtable.
                        if (erpCode.Length == 7)
                        {
                            {
                                string ciQry =
                                    "select CustomerId from PCustomer where ERPCode = '" + EscapeQuote(erpCode) + "'";

                                value = Convert.ToString(cmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], ciQry));
                            }
                            if (Convert.ToInt64(dtable.Rows[p][0]) == Convert.ToInt64(value))

                            {
                                // A duplicate clears lsavenext, so UpdateMaster is skipped. The
                                // non-empty message also keeps the popup open.
                                lblErrorMsg.Text = "Duplicate selsalix code ";
                                txtSelsalixCode.Focus();
                                lsavenext = false;
                                break;
                            }
                        }
                        else
                        {
                            if (Convert.ToInt64(dtable.Rows[p][0]) == Convert.ToInt64(txtSelsalixCode.Text.Trim()))

                            {
                                lblErrorMsg.Text = "Duplicate selsalix code ";
                                txtSelsalixCode.Focus();
                                lsavenext = false;
                                break;
                            }
                        }
                    }
                }
            }
            else
            {
                lblErrorMsg.Text = "From Date is required";
                return;
            }

            // Clears any earlier message so the finally block can treat an empty label as success.
            if (lsavenext) { lblErrorMsg.Text = ""; }
            // The cast needs Session flagIsDiffImport to hold a bool. If it is missing, unboxing
            // null throws NullReferenceException, and the outer catch reports the generic error.
            char insertUpdate = (bool)Session["flagIsDiffImport"] == true ? '0' : addEditMode;
            // The login audit line is written even when a duplicate was found. In that case no
            // matching logout line follows.
            if (addEditMode == '0')
            {
                WriteToSelsalixAuditLog("Logging in for Customer Add");
            }
            else
            {
                WriteToSelsalixAuditLog("Logging in for Customer Update");
            }

            if (lsavenext)
            {
                // UpdateMaster returns false only after it caught an exception and rolled back.
                lSave = UpdateMaster();
                // Prefixes the summary with the before text kept in Session. That value is removed
                // at the end of this handler.
                valuesAfterOperation = (string)(this.Session["valuesBeforeOperation"]) + " AFTER " + "ShelfHire" + " Id=" + code + ",Name=" + txtOutletName.Text + ",Address=" + txtAddress.Text + ",OwnerName=" + txtOwnerName.Text.Trim() + ",Amount=" + txtAmount.Text.Trim() + ",EmailToName=" + txtMailToName.Text.Trim() + ",Email=" + txtMailId.Text.Trim();

                if (lSave == true)
                {
                    // On success the after-summary goes to AddToAuditLog; on failure a fixed error
                    // text is logged instead.
                    areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)(this.Session["UserId"]), valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                    if (addEditMode == '0')
                    {
                        WriteToSelsalixAuditLog("Logging out for Shelf Hire Add");
                    }
                    else
                    {
                        WriteToSelsalixAuditLog("Logging out for Shelf Hire Update");
                    }
                }
                else
                {
                    areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)(this.Session["UserId"]), "Error while inset/update of Customer master", DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                    if (addEditMode == '0')
                    {
                        WriteToSelsalixAuditLog("Logging out for Shelf Hire Add with Exception.");
                    }
                    else
                    {
                        WriteToSelsalixAuditLog("Logging out for Shelf Hire Update with Exception.");
                    }
                }
            }
            // Removes the before text so a later operation in this session does not reuse it.
            Session.Remove("valuesBeforeOperation");

        }
        catch (Exception oj)
        {
            this.exp.WriteToLog("ShelfAllocationDetails.aspx.cs:In btnUpdate_Click Function", oj.ToString());
            // A generic message. Because it is non-empty, the finally block leaves the popup open.
            lblErrorMsg.Text = "Error while adding Shelf Hire details.";
        }
        finally
        {
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
            // An empty label is the success signal. The scripts click btnSelectedRecord in the
            // opener window so it refreshes, then close this popup.
            if (lblErrorMsg.Text == "")
            {
                Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('btnSelectedRecord').click(); }</script>");
                Response.Write("<script language='javascript' type='text/javascript'> { self.window.close(); }</script>");
            }
        }
    }

    /// <summary>
    /// Writes one marker row, with no before or after values, to the audit table for the current
    /// month. The table suffix is built from the database server's clock. In month 3 of year Y, the
    /// single-digit month is padded through LEFT('0'+'3',2) to give Y followed by 03.
    /// </summary>
    private void WriteToSelsalixAuditLog(string ChangeDescription)
    {
        string strQry = string.Empty;

        try
        {
            string strQryDateYYYYMM = cmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT CAST(YEAR(GetDate()) as char(4))  + '' + case when len(MONTH(GetDate())) = 2 then CAST(MONTH(GetDate()) as varchar) else LEFT('0' + CAST(MONTH(GetDate()) as varchar(2)),2) end");
            // The count comes back as text. "0" means this month's table does not exist yet, so
            // prCreateMonthWiseTables is called with the base name before the insert.
            string strQrySelsalixAuditLogMonthlyCurrentMonthTableExists = cmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME ='SelsalixAuditLog_" + strQryDateYYYYMM + "'");

            if (strQrySelsalixAuditLogMonthlyCurrentMonthTableExists == "0")
            {
                strQry = string.Empty;
                strQry = "exec prCreateMonthWiseTables 'SelsalixAuditLog'";

                cmGen.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strQry); //EXECUTE SQL STORED PROCEDURE
            }

            strQry = string.Empty;
            // MasterId comes from the query-string Id with quotes doubled. A missing Id makes
            // EscapeQuote return null, which concatenates as an empty string.
            strQry = "insert into SelsalixAuditLog_" + strQryDateYYYYMM + "(UserId,MasterId,ChangeDateTime,ControlName,ChangeDescription,OperationType,BeforeValue,AfterValue,IpAddress,SessionId) " +
                "values('" + (string)(this.Session["UserId"]) + "','" + EscapeQuote(Request.QueryString["Id"]) + "',getdate(),'" +
                System.IO.Path.GetFileName(Request.Path) + "','" +
                ChangeDescription + "','','','','" + (string)(this.Session["IPAddress"]) + "','" + Session.SessionID + "')";

            cmGen.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strQry); //EXECUTE SQL QUERY
        }
        catch (Exception ex)
        {
            // Errors are logged and swallowed, so an audit failure never stops the save or delete
            // that called this method.
            this.exp.WriteToLog("ShelfAllocationDetails ASPX.CS, WriteToSelsalixAuditLog function", ex.ToString());
        }
    }

    /// <summary>
    /// Overload used by LogEntry. It carries an operation type and the old and new summaries, each
    /// with quotes doubled, into the same monthly table.
    /// </summary>
    private void WriteToSelsalixAuditLog(string ChangeDescription, string MasterId, string OldValue, string NewValue, string OperationType)
    {
        string strQry = string.Empty;

        try
        {
            string strQryDateYYYYMM = cmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT CAST(YEAR(GetDate()) as char(4))  + '' + case when len(MONTH(GetDate())) = 2 then CAST(MONTH(GetDate()) as varchar) else LEFT('0' + CAST(MONTH(GetDate()) as varchar(2)),2) end");
            string strQrySelsalixAuditLogMonthlyCurrentMonthTableExists = cmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME ='SelsalixAuditLog_" + strQryDateYYYYMM + "'");

            if (strQrySelsalixAuditLogMonthlyCurrentMonthTableExists == "0")
            {
                strQry = string.Empty;
                strQry = "exec prCreateMonthWiseTables 'SelsalixAuditLog'";

                cmGen.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strQry); //EXECUTE SQL STORED PROCEDURE
            }

            strQry = string.Empty;
            strQry = "insert into SelsalixAuditLog_" + strQryDateYYYYMM + "(UserId,MasterId,ChangeDateTime,ControlName,ChangeDescription,OperationType,BeforeValue,AfterValue,IpAddress,SessionId) " +
                "values('" + (string)(this.Session["UserId"]) + "','" + EscapeQuote(MasterId) + "',getdate(),'" +
                System.IO.Path.GetFileName(Request.Path) + "','" +
                ChangeDescription + "','" + OperationType + "','" + EscapeQuote(OldValue) + "','" + EscapeQuote(NewValue) + "','" + (string)(this.Session["IPAddress"]) + "','" + Session.SessionID + "')";

            cmGen.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strQry); //EXECUTE SQL QUERY
        }
        catch (Exception ex)
        {
            this.exp.WriteToLog("ShelfAllocationDetails ASPX.CS, WriteToSelsalixAuditLog with Value function", ex.ToString());
        }
    }
    #endregion

    #region "Methods"
    /// <summary>
    /// Doubles each single quote so the value can sit inside a quoted SQL literal; "a'b" becomes
    /// "a''b". Null is passed through as null.
    /// </summary>
    private string EscapeQuote(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }

    /// <summary>
    /// Copies text box values into dtMasterInfo and rebuilds one row per table with the real column
    /// list from INFORMATION_SCHEMA. It then runs an insert or update plus an auditlog row inside
    /// one transaction, and calls LogEntry after the commit. It returns false only when an
    /// exception was caught.
    /// </summary>
    bool UpdateMaster()
    {
        String Query = "";
        bool lSave = true;

        string tablename = string.Empty;
        string strId = string.Empty;
        string ssql = string.Empty;

        string controlName = string.Empty;
        DataSet rstValue = new DataSet();
        DataTable targetTable = new DataTable();
        string fieldName = string.Empty;
        string qry1 = string.Empty;
        string strValue = string.Empty;
        string strTableName = string.Empty;
        string strCon = string.Empty;
        string strConv = string.Empty;
        int newId = 0;

        string strQueryDb = string.Empty;
        string strDatabaseName = string.Empty;

        string sparam = string.Empty;
        string schecks = string.Empty;
        string sTableList = string.Empty;
        string sXMLData = string.Empty;
        string sDatetime = string.Empty;
        string Qry = string.Empty;
        char silent = '0';

        OdbcCommand cm = new OdbcCommand();
        OdbcTransaction trans = null;
        OdbcConnection Conn = new OdbcConnection();
        Conn.ConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];

        try
        {
            // If ViewState lost the table, no write happens and lSave stays true. Only the error
            // message on lblErrorMsg keeps the popup open.
            if (this.ViewState["dtMasterInfo"] != null)
            {
                dtMasterInfo = (DataTable)this.ViewState["dtMasterInfo"];
                //:::::::::::::::::: Mapping tree to DataTable fields::::::::::::::::::::::
                for (int i = 0; i < dtMasterInfo.Rows.Count; i++)
                {
                    controlName = dtMasterInfo.Rows[i]["ControlName"].ToString();
                    // A control that is not found, or that is not a TextBox, leaves NewValue at
                    // the empty string it was seeded with. Such a field is skipped when the
                    // statement is built.
                    Control ctrl = this.FindControl(controlName);
                    if (ctrl != null)
                    {
                        if (ctrl is TextBox)
                        {
                            TextBox txtBox = (TextBox)ctrl;
                            dtMasterInfo.Rows[i]["NewValue"] = txtBox.Text;
                        }
                    }
                }
                //:::::::::::::::::: END OF Mapping tree to DataTable fields::::::::::::::::::::::

                //:::::::::::::::::: **Copying data from DataTable to DataSet :::::::::::::::::::::

                if (Request.QueryString["Id"] != "" && Request.QueryString["id"] != null)
                {
                    strId = Request.QueryString["Id"].ToString();
                }
                else
                {
                    // For a new record, the Id comes from what GetIntID returns for the MAX(ID)
                    // query.
                    Query = "select MAX(ID) from ShelfHire";
                    newId = cmGen.GetIntID(ConfigurationSettings.AppSettings["ConnectionString"], Query, false);
                    strId = Convert.ToString(newId);
                }

                // One pass per distinct table name. The name is upper-cased, but the Select filter
                // still matches "ShelfHire" rows because DataTable string comparisons ignore case
                // by default.
                DataTable distinctTable = dtMasterInfo.DefaultView.ToTable(true, "TableName");
                for (int i = 0; i < distinctTable.Rows.Count; i++)
                {
                    tablename = distinctTable.Rows[i][0].ToString().ToUpper();
                    //:::::::::::::: Reading table info from DataTable to write into dynamic dataset based on TableName :::::::::::::
                    DataRow[] result = dtMasterInfo.Select("TableName = '" + tablename + "'");
                    // The target table gets every database column. Each ColumnName in dtMasterInfo
                    // must be one of them; otherwise targetRow[fieldName] throws, and the save
                    // rolls back through the catch.
                    Query = "SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = N'" + tablename + "'";

                    DataSet ds = cmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", Query);
                    targetTable = new DataTable();
                    targetTable.TableName = tablename;

                    for (int ct = 0; ct < ds.Tables[0].Rows.Count; ct++)
                    {
                        targetTable.Columns.Add(ds.Tables[0].Rows[ct]["COLUMN_NAME"].ToString());
                    }
                    // One row is built per table. Database columns with no matching field stay
                    // DBNull, which gives an empty string and is skipped below.
                    if (result.Length >= 1)
                    {
                        DataRow targetRow = targetTable.NewRow();

                        foreach (DataRow dr in result)
                        {
                            fieldName = dr["ColumnName"].ToString();
                            targetRow[fieldName] = dr["NewValue"].ToString();
                        }
                        targetTable.Rows.Add(targetRow);

                    }
                    rstValue.Tables.Add(targetTable);
                }

                //:::::::::::::::: END OF Reading table info from DataTable to write into dynamic dataset based on TableName ::::::::::

                //::::::::::::::::::::::::: WRITING to Respective Database:::::::::::::::::::::::::::::

                Conn.Open();
                // A single transaction covers the ERPCode lookups, the insert or update, and the
                // auditlog rows, so a failure in any of them rolls all of them back.
                trans = Conn.BeginTransaction(IsolationLevel.ReadUncommitted);
                cm.Connection = Conn;
                cm.Transaction = trans;


                int Ctr, ij, k;
                String vSql;
                for (Ctr = 0; Ctr < rstValue.Tables.Count; Ctr++)
                {
                    for (ij = 0; ij < rstValue.Tables[Ctr].Rows.Count; ij++)
                    {
                        strCustomerId = "";
                        qry1 = string.Empty;
                        strValue = string.Empty;
                        strCon = string.Empty;
                        vSql = "";
                        Query = string.Empty;

                        for (k = 0; k < rstValue.Tables[Ctr].Columns.Count; k++)
                        {
                            // The ID column always takes strId. In update mode only strCon is
                            // used, and ID is never added to it, so the key is not rewritten.
                            if (rstValue.Tables[Ctr].TableName.ToUpper() == "SHELFHIRE" && rstValue.Tables[Ctr].Columns[k].ColumnName.ToUpper() == "ID")
                            {
                                qry1 = qry1 + rstValue.Tables[Ctr].Columns[k].ColumnName.ToUpper() + ",";
                                strValue = strValue + "'" + EscapeQuote(strId) + "',";
                                vSql = vSql + "Id : " + strId + ",";
                            }
                            else
                            {
                                // Empty values are left out of the statement. In update mode,
                                // clearing a text box therefore leaves that column unchanged.
                                if (rstValue.Tables[Ctr].Rows[ij][k].ToString() != "")
                                {
                                    // A 7-character CustomerId is looked up as an ERPCode inside
                                    // the transaction; an empty or null result gives an empty
                                    // string. Any other length is zero-padded to 15, so "1234"
                                    // becomes "000000000001234", and an already padded code stays
                                    // as it is.
                                    if (rstValue.Tables[Ctr].Columns[k].ColumnName.ToUpper() == "CUSTOMERID")
                                    {
                                        strCustomerId = rstValue.Tables[Ctr].Rows[ij][k].ToString();
                                        if (strCustomerId.Length == 7)
                                        {
                                            {
                                                string ciQry =
                                                    "select CustomerId from PCustomer where ERPCode = ?";
                                                cm.CommandText = ciQry;
                                                // A timeout of 0 means no limit. The parameters are
                                                // cleared so the next statement on this command
                                                // starts without them.
                                                cm.CommandTimeout = 0;
                                                cm.Parameters.AddWithValue("@ERPCode", strCustomerId);
                                                strConv = Convert.ToString(cm.ExecuteScalar());
                                                cm.Parameters.Clear();
                                            }
                                        }
                                        else
                                        { strConv = rstValue.Tables[Ctr].Rows[ij][k].ToString().PadLeft(15, '0'); }
                                    }
                                    else
                                    { strConv = rstValue.Tables[Ctr].Rows[ij][k].ToString(); }
                                    qry1 = qry1 + rstValue.Tables[Ctr].Columns[k].ColumnName + ",";
                                    strValue = strValue + "'" + EscapeQuote(strConv) + "',";
                                    vSql = vSql + "" + rstValue.Tables[Ctr].Columns[k].ColumnName + " : " + strConv + ",";
                                    strCon = strCon + "" + rstValue.Tables[Ctr].Columns[k].ColumnName + " = '" + EscapeQuote(strConv) + "',";
                                }
                            }
                        }
                        //:::::  REMOVING LAST COMMA(,) AND CLOSING BRACKET())
                        DateTime dtLocal = Convert.ToDateTime(cmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select getdate()"));
                        // These four columns go into the insert lists only, not into strCon. An
                        // update therefore leaves the notification fields and LASTEDITDATE as they
                        // were.
                        qry1 = qry1 + "NotificationSendDate,NotificationSendFlag," +
                            "LASTEDITDATE,LASTEDITEDBYID,";
                        strValue = strValue + "'1900-01-01 00:00:00.000','False'," +
                            "'" + dtLocal.ToString("yyyy-MM-dd HH:mm:ss") + "'," +
                            "'" + strLoginId + "',";

                        // Each list was built with a trailing comma, which is cut here; "a,b,"
                        // becomes "a,b". qry1 is never empty at this point because of the columns
                        // just appended.
                        if (qry1.Length > 0)
                            qry1 = qry1.Substring(0, qry1.Length - 1);//Remove last comma
                        if (strValue.Length > 0)
                            strValue = strValue.Substring(0, strValue.Length - 1);//Remove last comma
                        if (strCon.Length > 0)
                            strCon = strCon.Substring(0, strCon.Length - 1);//Remove last comma
                        if (vSql.Length > 0)
                            vSql = vSql.Substring(0, vSql.Length - 1);//Remove last comma
                        Query = string.Empty;
                        //:::: END OF REMOVING LAST COMMA(,) AND CLOSING BRACKET()
                        if (Request.QueryString["Id"] != "" && Request.QueryString["Id"] != null)
                        {
                            if (strCon != "")
                            {
                                Query = "Update " + rstValue.Tables[Ctr].TableName + " set " + strCon + " where Id='" + EscapeQuote(Request.QueryString["Id"].ToString()) + "'";
                            }
                        }
                        else
                        {
                            if (qry1 != "")
                            {
                                // Add mode inserts every non-empty field, the ID, and the four
                                // fixed columns.
                                Query = "Insert into " + rstValue.Tables[Ctr].TableName + " (" + qry1 + ") Values(" + strValue + ") ";
                            }
                        }
                        if (Query != "")
                        {
                            cm.CommandText = Query;
                            cm.CommandTimeout = 0;
                            cm.ExecuteNonQuery();

                            // The auditlog row text begins "Insert <table> through
                            // ShelfAllocationDetails page" in both modes, followed by the column :
                            // value pairs.
                            if (vSql != "")
                            {

                                vSql = "Insert " + rstValue.Tables[Ctr].TableName + " through ShelfAllocationDetails page with values," + vSql;
                                Query = "insert into auditlog(SessionId,UserId,LogOfChanges,TimeOfChanges) values('" + Session.SessionID + "','" + (string)(this.Session["UserId"]) + "','" + EscapeQuote(vSql) + "',convert(varchar,getdate(),120))";
                                cm.CommandText = Query;
                                cm.ExecuteNonQuery();
                            }

                            Query = string.Empty;
                        }
                    }
                }
                // Commit comes before LogEntry, so the monthly audit entry is written only after
                // the data change is durable.
                trans.Commit();
                if (Conn.State == ConnectionState.Open)
                {
                    Conn.Close();
                }

                // Passing an empty operation type lets LogEntry choose Update or Insert from the
                // query string.
                LogEntry(dtMasterInfo, strId, "");

                Query = string.Empty;

                //::::::::::::::::::::::::::: END OF WRITING to Respective Database :::::::::::::::::::
            }
            else
            {
                lblErrorMsg.Text = "Error while updating data,please contact admin.";
            }

        }
        catch (Exception ex)
        {
            // The failing statement text is logged as well. The transaction is rolled back only if
            // it had been started.
            this.exp.WriteToLog("ShelfAllocationDetails ASPX.CS, UpdateMaster function", ex.ToString());
            this.exp.WriteToLog("ShelfAllocationDetails ASPX.CS, UpdateMaster function",Query);
            lSave = false;
            if (trans != null)
            {
                trans.Rollback();
            }

            lblErrorMsg.Text = "Error while updating data,please contact admin.";
        }
        return lSave;

    }

    /// <summary>
    /// Sorts the field rows by table and builds two summaries of changed fields. Tables are joined
    /// by "&lt;&gt;", and the last table is tagged _I_. For example, in update mode with only
    /// OutletName changed from A to B, the old summary is "ShelfHire_I_[OutletName:A]" and the new
    /// one is "ShelfHire_I_[OutletName:B]".
    /// </summary>
    private void LogEntry(DataTable MasterData, string MasterId, string strOperationType)
    {
        string OldValue = string.Empty;
        string NewValue = string.Empty;
        try
        {
            DataView dv = MasterData.DefaultView;
            // Sorting keeps each table's rows adjacent, which the table-boundary flushes below
            // rely on.
            dv.Sort = "TableName asc";
            DataTable sortedDT = dv.ToTable();
            string lNewLoggingValue = "";
            string lOldLoggingTable = "";
            string lColumnNew = "";
            string lNewValue = "";
            OldValue = "";
            NewValue = "";
            int Current, ij, ji;

            // A missing Id gives null, which also passes this test. The Insert branch below
            // therefore runs only when Id is present but empty.
            if (Request.QueryString["Id"] != "")
            {
                // An empty operation type builds both old and new summaries as an update. A given
                // type, such as "Delete" from btnDelete_Click, records old values only.
                if (strOperationType.Trim() == "")
                {
                    strOperationType = "Update";
                    for (Current = 0; Current < sortedDT.Rows.Count; Current++)
                    {
                        lColumnNew = sortedDT.Rows[Current]["TableName"].ToString().Trim();

                        // When the table name changes, the previous table's fields are closed off
                        // with the _U_ tag and a "<>" separator.
                        if (!string.IsNullOrEmpty(lOldLoggingTable))
                        {
                            if (lOldLoggingTable.Trim().ToUpper() != lColumnNew.Trim().ToUpper())
                            {
                                if (OldValue.Length > 0)
                                {
                                    OldValue = OldValue.Substring(0, OldValue.Length - 1);
                                    lNewValue = lNewValue + lOldLoggingTable + "_U_[" + OldValue + "]<>";
                                    OldValue = "";
                                }
                                if (NewValue.Length > 0)
                                {
                                    NewValue = NewValue.Substring(0, NewValue.Length - 1);
                                    lNewLoggingValue = lNewLoggingValue + lOldLoggingTable + "_U_[" + NewValue + "]<>";
                                    NewValue = "";
                                }
                            }
                        }
                        // Only fields whose trimmed old and new text differ are logged. GroupId is
                        // empty in every row seeded here, so ColumnName is used as the label.
                        if (sortedDT.Rows[Current]["OldValue"].ToString().Trim() != sortedDT.Rows[Current]["NewValue"].ToString().Trim())
                        {
                            if (sortedDT.Rows[Current]["GroupId"].ToString().Trim() != "")
                            {
                                OldValue = OldValue + sortedDT.Rows[Current]["GroupId"].ToString().Trim() + ":" + sortedDT.Rows[Current]["OldValue"].ToString().Trim() + ";";
                                NewValue = NewValue + sortedDT.Rows[Current]["GroupId"].ToString().Trim() + ":" + sortedDT.Rows[Current]["NewValue"].ToString().Trim() + ";";
                            }
                            else
                            {
                                OldValue = OldValue + sortedDT.Rows[Current]["ColumnName"].ToString().Trim() + ":" + sortedDT.Rows[Current]["OldValue"].ToString().Trim() + ";";
                                NewValue = NewValue + sortedDT.Rows[Current]["ColumnName"].ToString().Trim() + ":" + sortedDT.Rows[Current]["NewValue"].ToString().Trim() + ";";
                            }
                        }
                        lOldLoggingTable = lColumnNew;
                    }
                    // The last table is closed with the _I_ tag. If it had no changes, the
                    // trailing "<>" left by an earlier table is cut instead.
                    if (OldValue.Length > 0)
                    {
                        OldValue = OldValue.Substring(0, OldValue.Length - 1);
                        lNewValue = lNewValue + lOldLoggingTable + "_I_[" + OldValue + "]";
                    }
                    else if (lNewValue.Length >= 2)
                        lNewValue = lNewValue.Substring(0, lNewValue.Length - 2);

                    if (NewValue.Length > 0)
                    {
                        NewValue = NewValue.Substring(0, NewValue.Length - 1);
                        lNewLoggingValue = lNewLoggingValue + lOldLoggingTable + "_I_[" + NewValue + "]";
                    }
                    else if (lNewLoggingValue.Length >= 2)
                        lNewLoggingValue = lNewLoggingValue.Substring(0, lNewLoggingValue.Length - 2);

                }
                else
                {
                    // Delete path: new values are never set during a delete request, so NewValue
                    // is the empty seed. Every field with a non-empty old value is therefore
                    // logged.
                    NewValue = "";
                    for (ij = 0; ij < sortedDT.Rows.Count; ij++)
                    {
                        lColumnNew = sortedDT.Rows[ij]["TableName"].ToString().Trim();
                        if (!string.IsNullOrEmpty(lOldLoggingTable))
                        {
                            if (lOldLoggingTable.Trim().ToUpper() != lColumnNew.Trim().ToUpper())
                            {
                                if (OldValue.Length > 0)
                                {
                                    OldValue = OldValue.Substring(0, OldValue.Length - 1);
                                }
                                lNewValue = lNewValue + lOldLoggingTable + "_I_[" + OldValue + "]<>";
                                OldValue = "";
                            }
                        }
                        if (sortedDT.Rows[ij]["OldValue"].ToString().Trim() != sortedDT.Rows[ij]["NewValue"].ToString().Trim())
                        {
                            if (sortedDT.Rows[ij]["GroupId"].ToString().Trim() != "")
                            {
                                OldValue = OldValue + sortedDT.Rows[ij]["GroupId"].ToString().Trim() + ":" + sortedDT.Rows[ij]["OldValue"].ToString().Trim() + ";";
                            }
                            else
                            { OldValue = OldValue + sortedDT.Rows[ij]["ColumnName"].ToString().Trim() + ":" + sortedDT.Rows[ij]["OldValue"].ToString().Trim() + ";"; }
                        }
                        lOldLoggingTable = lColumnNew;
                    }
                    if (OldValue.Length > 0)
                    {
                        OldValue = OldValue.Substring(0, OldValue.Length - 1);
                    }
                    // This append is unconditional, so a delete always produces at least
                    // "ShelfHire_I_[]" and triggers the write below.
                    lNewValue = lNewValue + lOldLoggingTable + "_I_[" + OldValue + "]";
                }
            }
            else
            {
                // Insert path: only new values are recorded; old values are empty in add mode.
                strOperationType = "Insert";
                OldValue = "";

                for (ji = 0; ji < sortedDT.Rows.Count; ji++)
                {
                    lColumnNew = sortedDT.Rows[ji]["TableName"].ToString().Trim();
                    if (!string.IsNullOrEmpty(lOldLoggingTable))
                    {
                        if (lOldLoggingTable.Trim().ToUpper() != lColumnNew.Trim().ToUpper())
                        {
                            if (NewValue.Length > 0)
                            {
                                NewValue = NewValue.Substring(0, NewValue.Length - 1);
                            }
                            lNewLoggingValue = lNewLoggingValue + lOldLoggingTable + "_I_[" + NewValue + "]<>";
                            NewValue = "";
                        }
                    }
                    if (sortedDT.Rows[ji]["OldValue"].ToString().Trim() != sortedDT.Rows[ji]["NewValue"].ToString().Trim())
                    {
                        if (sortedDT.Rows[ji]["GroupId"].ToString().Trim() != "")
                        {
                            NewValue = NewValue + sortedDT.Rows[ji]["GroupId"].ToString().Trim() + ":" + sortedDT.Rows[ji]["NewValue"].ToString().Trim() + ";";
                        }
                        else
                        { NewValue = NewValue + sortedDT.Rows[ji]["ColumnName"].ToString().Trim() + ":" + sortedDT.Rows[ji]["NewValue"].ToString().Trim() + ";"; }
                    }
                    lOldLoggingTable = lColumnNew;

                }
                if (NewValue.Length > 0)
                {
                    NewValue = NewValue.Substring(0, NewValue.Length - 1);
                }
                lNewLoggingValue = lNewLoggingValue + lOldLoggingTable + "_I_[" + NewValue + "]";
            }
            // Writes one row to the monthly audit table when either summary has content, with
            // MasterId as the record key.
            if (!string.IsNullOrEmpty(lNewValue) || !string.IsNullOrEmpty(lNewLoggingValue))
                WriteToSelsalixAuditLog(string.Empty, MasterId, lNewValue, lNewLoggingValue, strOperationType);


        }
        catch (Exception ex)
        {
            this.exp.WriteToLog("ShelfAllocationDetails ASPX.CS, LogEntry function", ex.ToString());
        }
    }
    /// <summary>
    /// Closes the popup through script without saving and drops the before text kept in Session.
    /// </summary>
    protected void btnCancel_Click(object sender, EventArgs e)
    {
        Response.Write("<script language='javascript'> {self.window.close();} </script>");
        Session.Remove("valuesBeforeOperation");
    }

    /// <summary>
    /// Deletes the ShelfHire row named by the query-string Id inside an ODBC transaction. It logs
    /// markers and an AddToAuditLog entry, then records the old field values through LogEntry.
    /// </summary>
    protected void btnDelete_Click(object sender, EventArgs e)
    {
        OdbcConnection conn = null;
        OdbcCommand cm = null;
        OdbcTransaction trans = null;
        SqlConnection sqlConnection = null;
        try
        {
            Session["ErrorLocation"] = "ShelfAllocationDetails ASPX.CS Class, btnDelete_Click Event";
            Session["ErrorPosition"] = "Before OdbcConnection";
            conn = new OdbcConnection();
            conn.ConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            conn.Open();
            Session["ErrorPosition"] = "After OdbcConnection";
            cm = new OdbcCommand();
            trans = conn.BeginTransaction();
            Session["ErrorPosition"] = "After BeginTransaction";
            cm.Connection = conn;
            cm.Transaction = trans;
            String sqlStatement;
            sqlConnection = new SqlConnection(strSqlConn);
            sqlConnection.Open();
            // The login marker is written through its own connection, outside the delete
            // transaction, so it stays even if the delete rolls back.
            WriteToSelsalixAuditLog("Logging in for Shelf Hire Delete");

            // Delete records from ShelfHire table
            sqlStatement = "DELETE FROM ShelfHire WHERE id= ?";
            // A missing Id binds an empty string instead of null.
            cm.Parameters.AddWithValue("@Id", Request.QueryString["Id"] ?? string.Empty);
            valuesAfterOperation = "After Deleted Record From ShelfHire with Id " + Request.QueryString["Id"];
            cm.CommandText = sqlStatement;
            cm.ExecuteNonQuery();
            // The AddToAuditLog entry is written before the commit, through its own connection.
            areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)(this.Session["UserId"]), valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

            trans.Commit();

            // The table comes from ViewState as filled on first load. Its old values feed the
            // Delete summary in LogEntry.
            dtMasterInfo = (DataTable)this.ViewState["dtMasterInfo"];
            LogEntry(dtMasterInfo, Request.QueryString["Id"], "Delete");
            WriteToSelsalixAuditLog("Logging out for Shelf Hire Delete");

        }
        catch (OdbcException oi)
        {

            // Only ODBC errors are caught; any other exception leaves the method after the finally
            // block.
            this.exp.WriteToLog("ShelfAllocationDetails ASPX.CS Class, btnDelete_Click Event", oi.ToString());
            if (trans != null)
            {
                trans.Rollback();
            }
            WriteToSelsalixAuditLog("Logging out for Shelf Hire Delete with Exception");
            // The error text is written straight to the response. lblErrorMsg is left unchanged.
            Response.Write("Can't Delete Record !" + oi.Message.ToString());

        }
        finally
        {
            if (sqlConnection != null)
            {
                sqlConnection.Dispose();
            }
            // conn was assigned before any call that could fail in this try, so its state can be
            // checked here.
            if (conn.State == System.Data.ConnectionState.Open)
            {
                conn.Close();
            }
            Session.Remove("valuesBeforeOperation");
        }

        // Since the catch above does not set lblErrorMsg, this refresh-and-close script also runs
        // after a caught ODBC failure.
        if (lblErrorMsg.Text == "")
        {
            Response.Write("<script language='javascript'> {window.opener.document.getElementById('btnSelectedRecord').click();self.window.close();} </script>");
        }
    }
   


    #endregion
}
