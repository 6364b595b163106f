/*
 * Edits a single ShelfHire record in a window opened by another page. Page_Load first checks the
 * user's rights on this page URL, then fills the text boxes from the record named by the id query
 * string and keeps a field-to-control map in ViewState. It also reads the user's role XML file to
 * decide which buttons are enabled. btnUpdate_Click checks the from date and looks for duplicate
 * customer codes within the same year and quarter, then calls UpdateMaster, which turns the map
 * into an INSERT or UPDATE inside a transaction. LogEntry then writes old and new values to a
 * month-wise audit table. btnDelete_Click removes the record, and on success both handlers write
 * script that clicks a button on the opener page and closes this window.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Configuration;
using System.IO;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Xml;
using System.Data.Odbc;
using System.Data.SqlClient;
using AjaxControlToolkit;

namespace pridaTia
{
    public partial class ShelfAllocationDetails : System.Web.UI.Page
    {
        /// <summary>
        /// Helper used for the scalar queries in the audit-log methods, the month-wise table
        /// creation call and the MAX(ID) lookup in UpdateMaster.
        /// </summary>
        GenClass cmGen = new GenClass();
        /// <summary>
        /// Used only for AddToAuditLog after an update, a failed update or a delete.
        /// </summary>
        AreaTree areaObj = new AreaTree();
        /// <summary>
        /// Every catch block in this page sends the exception text to WriteToLog on this object.
        /// </summary>
        Export exp = new Export();
        /// <summary>
        /// Summary text handed to AddToAuditLog. btnUpdate_Click builds it from the session value
        /// and the form fields, and btnDelete_Click builds it from the deleted id.
        /// </summary>
        string valuesAfterOperation = "";
        /// <summary>
        /// Page_Load and UpdateMaster each declare a local con that hides this field, so the only
        /// code that touches it is the finally block of btnUpdate_Click.
        /// </summary>
        OdbcConnection con = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
        /// <summary>
        /// Map of form fields with columns TableName, ColumnName, GroupId, ControlName, OldValue
        /// and NewValue. Page_Load fills it on the first request and stores it in ViewState; on
        /// postbacks UpdateMaster and btnDelete_Click read that stored copy back.
        /// </summary>
        DataTable dtMasterInfo = new DataTable();
        string strConn;
        string strSqlConn;
        /// <summary>
        /// Holds the access-check command built in Page_Load; no other method uses it.
        /// </summary>
        OdbcCommand cm;
        string strLoginId;
        /// <summary>
        /// conUrl and cmdUrl serve only the page-access check in Page_Load.
        /// </summary>
        OdbcConnection conUrl;
        OdbcCommand cmdUrl;
        /// <summary>
        /// Set to true only when the access check redirects to Menu.aspx. Both click handlers
        /// return at once when it is set, because their events still fire after Page_Load on the
        /// same postback.
        /// </summary>
        bool isAccessDenied;

        /// <summary>
        /// Chooses which login page the access check falls back to when it throws. A missing
        /// setting converts to false.
        /// </summary>
        bool IsOktaLogin = Convert.ToBoolean(ConfigurationManager.AppSettings["IsOktaLogin"]);
        /// <summary>
        /// Init fires before Page_Load, so Redirect on ucId runs before any access check or data
        /// load.
        /// </summary>
        protected void ucId_Init(object sender, EventArgs e)
        {
            ucId.Redirect();
        }

        /// <summary>
        /// Runs on every request, postbacks included. Order: access check, then record load (first
        /// request only), then role XML and button enabling (every request), then the no-cache
        /// headers.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                conUrl = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
                // The URL key is the request path with every slash removed.
                // "/ShelfAllocationDetails.aspx" becomes "ShelfAllocationDetails.aspx", but under
                // a virtual directory the directory name stays joined to the file name.
                String strURL = System.Web.HttpContext.Current.Request.FilePath;

                if (conUrl.State == ConnectionState.Closed)
                {
                    conUrl.Open();
                }

                // Returns a row only when the session user has an access-rights entry for the
                // control whose Url matches this page.
                string sqlStrPageAccess = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and UserId = ? " +
                              "and CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";
                cm = new OdbcCommand(sqlStrPageAccess, conUrl);
                cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)(Session["LoginId"]);
                cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = strURL.Replace("/", "");

                // This second command only tells whether the page is registered in CONTROLMASTER
                // at all.
                cmdUrl = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", conUrl);
                cmdUrl.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = strURL.Replace("/", "");

                // Access is refused only when the page is registered and the user has no right on
                // it. A page with no CONTROLMASTER row lets every user through.
                if (cm.ExecuteScalar() == null)
                {
                    if (cmdUrl.ExecuteScalar() != null)
                    {
                        conUrl.Close();
                        isAccessDenied = true;
                        // Redirect with false does not end the response, and CompleteRequest does
                        // not stop the page's own events. The return leaves Page_Load, but button
                        // handlers can still run, which is why isAccessDenied exists.
                        Response.Redirect("Menu.aspx", false);
                        this.Context.ApplicationInstance.CompleteRequest();
                        return;
                    }
                }

                conUrl.Close();
                exp.WriteToLog("ShelfAllocationDetails.aspx.cs :Page Load ", "");
            }
            catch (Exception ex)
            {
                // Any exception in the access check, such as a database failure, sends the user to
                // one of two login pages.
                if (IsOktaLogin)
                {
                    Response.Redirect("DefaultOkta.aspx");
                }
                else
                {
                    Response.Redirect("DynamicLogin.html");
                }

                exp.WriteToLog("ShelfAllocationDetails.aspx.cs :Page Load ", ex.ToString());
            }

            // strConn is used by btnUpdate_Click for its own connections; strSqlConn is used only
            // by btnDelete_Click.
            strConn = System.Configuration.ConfigurationManager.AppSettings["connectionstring"];
            strSqlConn = System.Configuration.ConfigurationManager.AppSettings["SqlConnectionString"];
            // This local con hides the field of the same name; the finally block below closes this
            // local one.
            OdbcConnection con = new OdbcConnection(strConn);
            try
            {
                // The columns are added on every request, so the table is fresh each time. On
                // postbacks the working copy is replaced from ViewState later, in UpdateMaster or
                // btnDelete_Click.
                dtMasterInfo.Columns.Add("TableName");
                dtMasterInfo.Columns.Add("ColumnName");
                dtMasterInfo.Columns.Add("GroupId");
                dtMasterInfo.Columns.Add("ControlName");
                dtMasterInfo.Columns.Add("OldValue");
                dtMasterInfo.Columns.Add("NewValue");

                // The login id names the role XML file below and is stored as LASTEDITEDBYID on
                // insert.
                strLoginId = (string)Session["LoginId"];

                con.Open();
                // Only the first request fills the fields and the map. On postbacks the text boxes
                // keep what the user typed.
                if (!Page.IsPostBack)
                {
                    // An id in the query string means edit mode; no id means add mode.
                    if (!string.IsNullOrEmpty(Request.QueryString["id"]))
                    {
                        try
                        {
                            
                            // These session values mark how far the method got. Both are set
                            // before the command runs, so only "After ExecuteReader" shows that
                            // the query itself succeeded.
                            Session["ErrorLocation"] = "ShelfAllocationDetails ASPX.CS Class, Page_load Event";
                            Session["ErrorPosition"] = "Before OdbcConnection";
                            
                            
                            Session["ErrorPosition"] = "After OdbcConnection Open";
                            OdbcCommand cmd = new OdbcCommand();
                            cmd.Connection = con;
                            cmd.CommandText = "SELECT DISTINCT * FROM ShelfHire Where Id = ?";
                            cmd.Parameters.Clear();
                            cmd.Parameters.AddWithValue("?", Request.QueryString["id"]);
                            OdbcDataReader sdr = cmd.ExecuteReader();
                            Session["ErrorPosition"] = "After ExecuteReader";
                            // Only the first returned row is used.
                            if (sdr.Read())
                            {
                                // Each field follows one pattern: the text box is set only for a
                                // non-null value, but a map row is always added. DBNull.ToString()
                                // is "", so a null column becomes an empty OldValue.
                                if (sdr["OutletName"] != DBNull.Value)
                                {
                                    txtOutletName.Text = sdr["OutletName"].ToString();
                                }
                                dtMasterInfo.Rows.Add("ShelfHire", "OutletName", "", "txtOutletName", sdr["OutletName"].ToString(), "");
                                
                                if (sdr["CustomerId"] != DBNull.Value)
                                {
                                    // Customer ids are shown left-padded to 15 digits, so
                                    // "1234567" displays as "000000001234567".
                                    txtSelsalixCode.Text = sdr["CustomerId"].ToString().PadLeft(15, '0');

                                }
                                // The padding applies even when the column is null. DBNull gives
                                // "", which pads to fifteen zeros, so OldValue is then
                                // "000000000000000" and not empty.
                                dtMasterInfo.Rows.Add("ShelfHire", "CustomerId", "", "txtSelsalixCode", sdr["CustomerId"].ToString().PadLeft(15, '0'), "");
                               
                                if (sdr["OwnerName"] != DBNull.Value)
                                {
                                    txtOwnerName.Text = sdr["OwnerName"].ToString();
                                }                            
                                dtMasterInfo.Rows.Add("ShelfHire", "OwnerName", "", "txtOwnerName", sdr["OwnerName"].ToString(), "");
                                
                                if (sdr["Address"] != DBNull.Value)
                                {
                                    txtAddress.Text = sdr["Address"].ToString();
                                }
                                dtMasterInfo.Rows.Add("ShelfHire", "Address", "", "txtAddress", sdr["Address"].ToString(), "");
                                
                                if (sdr["EMailIdOfOutlet"] != DBNull.Value)
                                {
                                    txtEmailOfOutlet.Text = sdr["EMailIdOfOutlet"].ToString();
                                }
                                dtMasterInfo.Rows.Add("ShelfHire", "EMailIdOfOutlet", "", "txtEmailOfOutlet", sdr["EMailIdOfOutlet"].ToString(), "");
                                
                                if (sdr["SRName"] != DBNull.Value)
                                {
                                    txtSRName.Text = sdr["SRName"].ToString();
                                }
                                dtMasterInfo.Rows.Add("ShelfHire", "SRName", "", "txtSRName", sdr["SRName"].ToString(), "");
                                
                                if (sdr["LetterDated"] != DBNull.Value)
                                {
                                    txtLetterDt.Text = sdr["LetterDated"].ToString();
                                }
                                dtMasterInfo.Rows.Add("ShelfHire", "LetterDated", "", "txtLetterDt", sdr["LetterDated"].ToString(), "");
                                
                                if (sdr["FromDate"] != DBNull.Value)
                                {
                                    txtFromDt.Text = sdr["FromDate"].ToString();
                                }
                                dtMasterInfo.Rows.Add("ShelfHire", "FromDate", "", "txtFromDt", sdr["FromDate"].ToString(), "");
                               
                                if (sdr["ToDate"] != DBNull.Value)
                                {
                                    txtToDt.Text = sdr["ToDate"].ToString();
                                }
                                dtMasterInfo.Rows.Add("ShelfHire", "ToDate", "", "txtToDt", sdr["ToDate"].ToString(), "");
                                
                                if (sdr["ShelfHireAmt"] != DBNull.Value)
                                {
                                    txtAmount.Text = sdr["ShelfHireAmt"].ToString();
                                }
                                dtMasterInfo.Rows.Add("ShelfHire", "ShelfHireAmt", "", "txtAmount", sdr["ShelfHireAmt"].ToString(), "");
                                
                                if (sdr["ModeOfSettlement"] != DBNull.Value)
                                {
                                    txtModeOfSet.Text = sdr["ModeOfSettlement"].ToString();
                                }
                                dtMasterInfo.Rows.Add("ShelfHire", "ModeOfSettlement", "", "txtModeOfSet", sdr["ModeOfSettlement"].ToString(), "");
                                
                                if (sdr["TimeForSettlement"] != DBNull.Value)
                                {
                                    txtTimeForSet.Text = sdr["TimeForSettlement"].ToString();
                                }
                                dtMasterInfo.Rows.Add("ShelfHire", "TimeForSettlement", "", "txtTimeForSet", sdr["TimeForSettlement"].ToString(), "");
                                
                                if (sdr["L1EmailID"] != DBNull.Value)
                                {
                                    txtMailId.Text = sdr["L1EmailID"].ToString();
                                }
                                dtMasterInfo.Rows.Add("ShelfHire", "L1EmailID", "", "txtMailId", sdr["L1EmailID"].ToString(), "");
                              
                                if (sdr["L1Name"] != DBNull.Value)
                                {
                                    txtMailToName.Text = sdr["L1Name"].ToString();
                                }
                                dtMasterInfo.Rows.Add("ShelfHire", "L1Name", "", "txtMailToName", sdr["L1Name"].ToString(), "");
                                
                                if (sdr["L1CCEmailId"] != DBNull.Value)
                                {
                                    txtCCMailId.Text = sdr["L1CCEmailId"].ToString();
                                }
                                dtMasterInfo.Rows.Add("ShelfHire", "L1CCEmailId", "", "txtCCMailId", sdr["L1CCEmailId"].ToString(), "");
                               
                                if (sdr["Remark"] != DBNull.Value)
                                {
                                    txtRemark.Text = sdr["Remark"].ToString();
                                }
                                dtMasterInfo.Rows.Add("ShelfHire", "Remark", "", "txtRemark", sdr["Remark"].ToString(), "");

                            }
                            // These lines run whether or not a row was found, so an unknown id
                            // still shows update mode with empty fields.
                            btnDelete.Visible = true;
                            lblMode.Text = "Update : " + txtOutletName.Text;
                            // ViewState keeps the map across postbacks; UpdateMaster and
                            // btnDelete_Click read it back under this key.
                            ViewState["dtMasterInfo"] = dtMasterInfo;
                        }
                        catch (OdbcException ex)
                        {
                            // Only ODBC errors are handled here; other exceptions go to the outer
                            // catch.
                            exp.WriteToLog("ShelfAlocationDetails ASPX.CS Class, Page_load Event", ex.ToString());
                        }
                    }
                    else
                    {
                        // In add mode the update button is relabelled and delete is hidden.
                        btnDelete.Visible = false;
                        btnUpdate.Text = "Add";

                        lblMode.Text = "Add: New ";

                        // Add mode stores empty OldValue entries, so LogEntry treats every field
                        // the user fills in as changed.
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
                // After an error here the map may not reach ViewState, and UpdateMaster then
                // reports an error without saving.
                exp.WriteToLog("ShelfAllocationDetails.aspx.cs :PageLoad ", ex.ToString());
            }
            finally
            { if (con.State == ConnectionState.Open) con.Close(); }

            // The role file is read on every request, postbacks included. Its path is the treeimgs
            // folder plus the login id plus "RoleAccess.XML".
            XmlTextReader myreader = new XmlTextReader(System.Web.HttpContext.Current.Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML"));
            myreader.WhitespaceHandling = WhitespaceHandling.None;
            // With no resolver, the reader does not fetch external resources that the file refers
            // to.
            myreader.XmlResolver = null;
            XmlDocument doc = new XmlDocument();
            doc.Load(myreader);
            myreader.Close();
            XmlNode nod;
            nod = doc.DocumentElement;
            // Flattens every text value in the role document into lbNodes, and the loop below
            // reads those entries.
            AddWithChildren(nod, 1);

            // This loop only enables buttons and never disables them, so a button stays in
            // whatever state the markup set unless a matching entry is found.
            foreach (ListItem li in lbNodes.Items)
            {
                switch (li.ToString())
                {

                    // The update right enables the button only in edit mode, and the add right
                    // only in add mode; both share btnUpdate.
                    case "Customer - Update":
                        if (!string.IsNullOrEmpty(Request.QueryString["id"]))
                            btnUpdate.Enabled = true;
                        break;
                    case "Customer - Add":
                        if (string.IsNullOrEmpty(Request.QueryString["id"]))
                            btnUpdate.Enabled = true;
                        break;
                    // The delete right enables the button in both modes, though add mode has
                    // already hidden it.
                    case "Customer - Delete":
                        btnDelete.Enabled = true;
                        break;

                }
            }
            // These headers stop the browser from reusing a cached copy of the form, so returning
            // to the page fetches it again.
            Response.Buffer = true;
            Response.ExpiresAbsolute = DateTime.Now.AddDays(-1d);
            Response.Expires = 0;
            Response.CacheControl = "no-cache";
        }

        /// <summary>
        /// Walks the XML tree depth first. Any node with a non-null Value, such as a text node,
        /// adds that value to lbNodes; element nodes have a null Value and are only walked through.
        /// For example, &lt;Root&gt;&lt;R&gt;Customer - Add&lt;/R&gt;&lt;/Root&gt; adds the single
        /// entry "Customer - Add". Attributes are not child nodes, so their values are never added.
        /// </summary>
        private void AddWithChildren(XmlNode xnod, int intLevel)
        {
            XmlNode xcurrent;

            if (xnod.Value != null)
            {
                lbNodes.Items.Add(xnod.Value);
            }
            //add the list of children of this node
            if (xnod.NodeType == XmlNodeType.Element && xnod.HasChildNodes)
            {
                // Only element nodes are walked into; text nodes have no children to visit.
                for (xcurrent = xnod.FirstChild; xcurrent != null; xcurrent = xcurrent.NextSibling)
                    AddWithChildren(xcurrent, intLevel + 1);
            }
        }

        /// <summary>
        /// Flow: require a from date, look up its year and quarter, refuse a customer code that
        /// already appears in that quarter, then write marker rows to the audit table and call
        /// UpdateMaster. If the error label is still empty at the end, the window closes.
        /// </summary>
        protected void btnUpdate_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            String strId = "0";
            // '0' means insert and '1' means update. strId stays "0" in add mode and appears that
            // way in valuesAfterOperation.
            Char InsertOrUpdateFlag = '0';
            lblErrorMsg.Text = "";
            bool bRetVal = true;
            bool bIAdd = true;
            try
            {
                // Request.QueryString keys are case-insensitive, so "Id" here and "id" in
                // Page_Load read the same value.
                if (Request.QueryString["Id"] != "" && Request.QueryString["Id"] != null)
                {
                    InsertOrUpdateFlag = '1';
                    strId = Request.QueryString["Id"];
                }

                // Without a from date the method returns at once. The finally block still runs,
                // but the error message keeps the window open.
                if (!string.IsNullOrEmpty(txtFromDt.Text.Trim()))
                {
                    // PDate maps a date to its Year and Quarter. If the entered date has no PDate
                    // row, Rows[0] throws and the catch shows the generic error.
                    string strSqlDate = "select Year, Quarter from PDate where date = ? ";
                    OdbcConnection conn = new OdbcConnection(strConn);
                    if (conn.State == ConnectionState.Open)
                    {
                        conn.Close();
                    }
                    conn.Open();
                    OdbcCommand cmd = new OdbcCommand(strSqlDate, conn);
                    cmd.CommandTimeout = 0;
                    cmd.Parameters.AddWithValue("?", txtFromDt.Text.Trim());
                    DataSet ds = new DataSet();
                    OdbcDataAdapter da = new OdbcDataAdapter(cmd);
                    da.Fill(ds);
                    conn.Close();

                    DataTable dt = ds.Tables[0];
                    DataTable dtLeave;
                    DataTable dtQursDates;
                    DataSet dsLeave = new DataSet();
                    DataSet dsQursDates = new DataSet();
                    conn.Open();

                    // Gets the first and last date of that year and quarter, formatted as text, to
                    // bound the duplicate search.
                    strSqlDate = "select Format(Min(Date),'dd-MMM-yyyy') as RegMinDate ,Format(Max(Date),'dd-MMM-yyyy') as RegMaxDate from PDate where year = ? and Quarter = ?";
                    cmd = new OdbcCommand(strSqlDate, conn);
                    cmd.CommandTimeout = 0;
                    cmd.Parameters.AddWithValue("?", dt.Rows[0]["Year"].ToString());
                    cmd.Parameters.AddWithValue("?", dt.Rows[0]["Quarter"].ToString());
                    da = new OdbcDataAdapter(cmd);
                    da.Fill(dsQursDates);
                    dtQursDates = dsQursDates.Tables[0];

                    // In add mode every ShelfHire row whose fromDate falls in the quarter is a
                    // possible duplicate.
                    if (InsertOrUpdateFlag == '0')
                    {

                        strSqlDate = "select CustomerId from ShelfHire where fromDate >= ? and fromDate <= ?";
                        cmd = new OdbcCommand(strSqlDate, conn);
                        cmd.CommandTimeout = 0;
                        cmd.Parameters.AddWithValue("?", dtQursDates.Rows[0]["RegMinDate"].ToString());
                        cmd.Parameters.AddWithValue("?", dtQursDates.Rows[0]["RegMaxDate"].ToString());
                        da = new OdbcDataAdapter(cmd);
                        da.Fill(dsLeave);
                        dtLeave = dsLeave.Tables[0];
                        conn.Close();
                    }
                    else
                    {
                        // In update mode the record being edited is left out, so saving it
                        // unchanged does not match itself.
                        strSqlDate = "select CustomerId from ShelfHire where fromDate >= ? and fromDate <= ? and id <> (select Id from ShelfHire where id = ?)";
                        cmd = new OdbcCommand(strSqlDate, conn);
                        cmd.CommandTimeout = 0;
                        cmd.Parameters.AddWithValue("?", dtQursDates.Rows[0]["RegMinDate"].ToString());
                        cmd.Parameters.AddWithValue("?", dtQursDates.Rows[0]["RegMaxDate"].ToString());
                        cmd.Parameters.AddWithValue("?", strId);
                        da = new OdbcDataAdapter(cmd);
                        da.Fill(dsLeave);
                        dtLeave = dsLeave.Tables[0];
                        conn.Close();
                    }

                    // A customer code may appear only once per quarter; the first match stops the
                    // loop and blocks the save.
                    if (dtLeave.Rows.Count > 0)
                    {
                        String strCode = String.Empty;
                        for (int i = 0; i < dtLeave.Rows.Count; i++)
                        {
                            // A 7-character entry is treated as an ERPCode and translated through
                            // PCustomer to a CustomerId before comparing. The lookup repeats for
                            // each candidate row.
                            if (txtSelsalixCode.Text.Trim().Length == 7)
                            {
                                string SqlCustCode = "select CustomerId from PCustomer where ERPCode = ?";
                                if (conn.State == ConnectionState.Closed)
                                {
                                    conn.Open();
                                }
                                cmd = new OdbcCommand(SqlCustCode, conn);
                                cmd.CommandTimeout = 0;
                                cmd.Parameters.AddWithValue("?", txtSelsalixCode.Text.Trim());
                                Object CustomerCode = cmd.ExecuteScalar();
                                if (conn.State == ConnectionState.Open)
                                {
                                    conn.Close();
                                }
                                // If no PCustomer row matches, strCode stays "",
                                // Convert.ToInt64("") throws, and the catch shows "Error while
                                // adding Shelf Hire details."
                                if (CustomerCode != null)
                                {
                                    strCode = CustomerCode.ToString();
                                }

                                // Both sides are compared as numbers, so leading zeros do not
                                // matter: a stored "000000000004521" equals 4521.
                                if (Convert.ToInt64(dtLeave.Rows[i][0]) == Convert.ToInt64(strCode))
                                {
                                    lblErrorMsg.Text = "Duplicate selsalix code ";
                                    txtSelsalixCode.Focus();
                                    bIAdd = false;
                                    break;
                                }
                            }
                            else
                            {
                                // Text that does not parse as a 64-bit integer makes
                                // Convert.ToInt64 throw, which ends in the same generic error.
                                if (Convert.ToInt64(dtLeave.Rows[i][0]) == Convert.ToInt64(txtSelsalixCode.Text.Trim()))
                                {
                                    lblErrorMsg.Text = "Duplicate selsalix code ";
                                    txtSelsalixCode.Focus();
                                    bIAdd = false;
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

                if (bIAdd)
                {
                    lblErrorMsg.Text = "";
                }
                // The "Logging in" marker row is written whether or not a duplicate was found.
                if (InsertOrUpdateFlag == '0')
                {
                    WriteToSelsalixAuditLog("Logging in for Customer Add");

                }
                else
                {
                    WriteToSelsalixAuditLog("Logging in for Customer Update");
                }

                // UpdateMaster runs only when no duplicate was found. Otherwise the duplicate
                // message stays and the window does not close.
                if (bIAdd)
                {
                    bRetVal = UpdateMaster();

                    // Starts with whatever the session holds under "valuesBeforeOperation"; a null
                    // there joins as an empty string.
                    valuesAfterOperation = (String)Session["valuesBeforeOperation"] +
                                " AFTER ShelfHire Id=" + strId + ",Name=" + txtOutletName.Text +
                                ",Address=" + txtAddress.Text + ",OwnerName=" + txtOwnerName.Text.Trim() +
                                ",Amount=" + txtAmount.Text.Trim() + ",EmailToName=" + txtMailToName.Text.Trim() +
                                     ",Email=" + txtMailId.Text.Trim();

                    if (bRetVal)
                    {
                        // The timestamp is passed as text in month/day/year, 24-hour form.
                        areaObj.AddToAuditLog(ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID, (String)Session["UserId"], valuesAfterOperation,
                              System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));

                        if (InsertOrUpdateFlag == '0')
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

                        // UpdateMaster returned false, so a fixed error text goes to the audit log
                        // in place of the values.
                        areaObj.AddToAuditLog(ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID, (String)Session["UserId"], "Error while inset/update of Customer master",
                              System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));

                        if (InsertOrUpdateFlag == '0')
                        {
                            WriteToSelsalixAuditLog("Logging out for Shelf Hire Add with Exception.");
                        }
                        else
                        {
                            WriteToSelsalixAuditLog("Logging out for Shelf Hire Update with Exception.");
                        }

                    }


                }
                // The before-values session entry is cleared after every attempt, including one
                // blocked as a duplicate.
                Session.Remove("valuesBeforeOperation");
            }
            catch (Exception ex)
            {
                exp.WriteToLog("ShelfAllocationDetails.aspx.cs:In btnUpdate_Click Function", ex.ToString());
                lblErrorMsg.Text = "Error while adding Shelf Hire details.";
            }
            finally
            {
                // Closes the class-level connection; none of the connections opened above are this
                // one.
                if (con.State == ConnectionState.Open) con.Close();
                // An empty label is the only sign of success. The script clicks btnSelectedRecord
                // on the opener page, then closes this window.
                if (lblErrorMsg.Text == "")
                {
                    Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('btnSelectedRecord').click(); }</script>");
                    Response.Write("<script language='javascript' type='text/javascript'> { self.window.close(); }</script>");
                }
            }
        }

        /// <summary>
        /// Writes a marker row with empty operation type and before/after values. Callers use it to
        /// bracket add, update and delete with "Logging in" and "Logging out" entries.
        /// </summary>
        private void WriteToSelsalixAuditLog(string ChangeDescription)
        {
            string strSqlQry = string.Empty;

            try
            {
                // Builds the month suffix from the database clock as four-digit year plus
                // two-digit month. For month 3, LEFT('0' + '3', 2) gives "03"; two-digit months
                // are used as they are.
                string currMonth = cmGen.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"],
                   "SELECT CAST(YEAR(GetDate()) as char(4))  + '' + case when len(MONTH(GetDate())) = 2 then CAST(MONTH(GetDate()) as varchar) else LEFT('0' + CAST(MONTH(GetDate()) as varchar(2)),2) end");

                string strCount = cmGen.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"],
                    "SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME ='SelsalixAuditLog_" + currMonth + "'");

                // When this month's table does not exist yet, the stored procedure is run with the
                // base name before the insert.
                if (strCount == "0")
                {
                    strSqlQry = "exec prCreateMonthWiseTables 'SelsalixAuditLog'";
                    cmGen.ExecuteSQLQuery(ConfigurationManager.AppSettings["ConnectionString"], strSqlQry);
                }

                // The table name carries the month suffix, so each month's rows go to their own
                // table. ChangeDateTime comes from getdate() on the server.
                strSqlQry = "insert into SelsalixAuditLog_" + currMonth + "(UserId, MasterId, ChangeDateTime, ControlName, ChangeDescription, OperationType, BeforeValue, AfterValue, IpAddress, SessionId) values(?,?,getdate(),?,?,?,?,?,?,?)";
                // Opens its own connection, so this row is not part of any caller's transaction
                // and stays even if that transaction rolls back.
                OdbcConnection cmdAuditLog = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
                cmdAuditLog.Open();
                OdbcCommand cmd = new OdbcCommand(strSqlQry, cmdAuditLog);
                cmd.CommandTimeout = 0;
                cmd.Parameters.AddWithValue("?", (String)Session["UserId"]);
                cmd.Parameters.AddWithValue("?", Request.QueryString["Id"]);
                // ControlName records the page file name taken from the request path.
                cmd.Parameters.AddWithValue("?", Path.GetFileName(Request.Path));
                cmd.Parameters.AddWithValue("?", ChangeDescription);
                cmd.Parameters.AddWithValue("?", "");
                cmd.Parameters.AddWithValue("?", "");
                cmd.Parameters.AddWithValue("?", "");
                cmd.Parameters.AddWithValue("?", (String)Session["IPAddress"]);
                cmd.Parameters.AddWithValue("?", Session.SessionID);
                cmd.ExecuteNonQuery();
                cmdAuditLog.Close();

            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed, so callers continue as though the row was
                // written.
                exp.WriteToLog("ShelfAllocationDetails ASPX.CS, WriteToSelsalixAuditLog function", ex.ToString());
            }
        }

        /// <summary>
        /// Same month-wise insert as the overload above, but the caller supplies the master id,
        /// operation type and old and new values. LogEntry is its only caller.
        /// </summary>
        private void WriteToSelsalixAuditLog(string ChangeDescription, string MasterId, string OldValue, string NewValue, string OperationType)
        {
            string strSqlQry = string.Empty;

            try
            {
                string currMonth = cmGen.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"],
                   "SELECT CAST(YEAR(GetDate()) as char(4))  + '' + case when len(MONTH(GetDate())) = 2 then CAST(MONTH(GetDate()) as varchar) else LEFT('0' + CAST(MONTH(GetDate()) as varchar(2)),2) end");

                string strCount = cmGen.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"],
                    "SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME ='SelsalixAuditLog_" + currMonth + "'");

                if (strCount == "0")
                {
                    strSqlQry = "exec prCreateMonthWiseTables 'SelsalixAuditLog'";
                    cmGen.ExecuteSQLQuery(ConfigurationManager.AppSettings["ConnectionString"], strSqlQry);
                }

                strSqlQry = "insert into SelsalixAuditLog_" + currMonth + "(UserId, MasterId, ChangeDateTime, ControlName, ChangeDescription, OperationType, BeforeValue, AfterValue, IpAddress, SessionId) values(?,?,getdate(),?,?,?,?,?,?,?)";
                OdbcConnection cmdAuditLog = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
                cmdAuditLog.Open();
                OdbcCommand cmd = new OdbcCommand(strSqlQry, cmdAuditLog);
                cmd.CommandTimeout = 0;
                cmd.Parameters.AddWithValue("?", (String)Session["UserId"]);
                cmd.Parameters.AddWithValue("?", MasterId);
                cmd.Parameters.AddWithValue("?", Path.GetFileName(Request.Path));
                cmd.Parameters.AddWithValue("?", ChangeDescription);
                cmd.Parameters.AddWithValue("?", OperationType);
                cmd.Parameters.AddWithValue("?", OldValue);
                cmd.Parameters.AddWithValue("?", NewValue);
                cmd.Parameters.AddWithValue("?", (String)Session["IPAddress"]);
                cmd.Parameters.AddWithValue("?", Session.SessionID);
                cmd.ExecuteNonQuery();
                cmdAuditLog.Close();

            }
            catch (Exception ex)
            {
                exp.WriteToLog("ShelfAllocationDetails ASPX.CS, WriteToSelsalixAuditLog with Value function", ex.ToString());
            }
        }

        /// <summary>
        /// Returns false only when an exception occurs. Steps: copy text box values into the map,
        /// build one data row per table from the real column list, then run an INSERT or UPDATE
        /// plus an auditlog row in one transaction. LogEntry runs after the commit.
        /// </summary>
        private bool UpdateMaster()
        {
            bool retVal = true;

            String cnControlName = String.Empty;
            String cnTableName = String.Empty;
            String strSqlQry = String.Empty;

            DataSet dsM = new DataSet();

            DataTable dt;

            String cnColumnName = String.Empty;
            String conditionField = String.Empty;
            String strId = String.Empty;

            Int32 ret;
            string strDateSql = string.Empty;
            string strValue = string.Empty;
            DateTime d;

            OdbcCommand cmd = new OdbcCommand();
            OdbcTransaction tran = null;
            OdbcConnection con = new OdbcConnection();
            con.ConnectionString = ConfigurationManager.AppSettings["ConnectionString"];

            try
            {
                // Without the map nothing is saved. retVal stays true here, so only the message in
                // lblErrorMsg keeps the window open.
                if (ViewState["dtMasterInfo"] != null)
                {
                    dtMasterInfo = ((DataTable)ViewState["dtMasterInfo"]);
                    // Each map row names its control. Rows whose control is not found by
                    // FindControl, or is not a TextBox, keep NewValue as "".
                    for (int i = 0; i < dtMasterInfo.Rows.Count; i++)
                    {
                        cnControlName = dtMasterInfo.Rows[i]["ControlName"].ToString();
                        System.Web.UI.Control ctlValue = this.FindControl(cnControlName);

                        if (ctlValue is TextBox)
                        {
                            TextBox ctl = (TextBox)ctlValue;
                            dtMasterInfo.Rows[i]["NewValue"] = ctl.Text;
                        }

                    }

                    if (Request.QueryString["Id"] != "" && Request.QueryString["id"] != null)
                    {
                        strId = Request.QueryString["Id"].ToString();
                    }
                    else
                    {
                        // In add mode strId comes from GetIntID on the MAX(ID) query, and that
                        // value is written into the ID column of the insert.
                        strSqlQry = "select MAX(ID) from ShelfHire";
                        ret = cmGen.GetIntID(ConfigurationManager.AppSettings["ConnectionString"], strSqlQry, false);
                        strId = Convert.ToString(ret);
                    }

                    DataView viewTableName = dtMasterInfo.DefaultView;
                    bool distinctValues = true;
                    // Distinct table names from the map; every row Page_Load adds names ShelfHire,
                    // so this yields one table.
                    DataTable tableNameTable = viewTableName.ToTable(distinctValues, "TableName");

                    for (int iMainLoop = 0; iMainLoop < tableNameTable.Rows.Count; iMainLoop++)
                    {
                        // The name is upper-cased, but DataTable.Select compares without case by
                        // default, so "SHELFHIRE" still matches "ShelfHire" rows.
                        cnTableName = tableNameTable.Rows[iMainLoop][0].ToString().ToUpper();
                        DataRow[] rowArray = dtMasterInfo.Select("TableName = '" + cnTableName + "'");
                        DataSet dschema = new DataSet();

                        // The real column list lets the new row carry every table column. Columns
                        // the map does not fill stay DBNull and are skipped below.
                        strSqlQry = "SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = ?";

                        OdbcConnection cmdconnSchema = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
                        cmdconnSchema.Open();
                        OdbcCommand cmdSchema = new OdbcCommand(strSqlQry, cmdconnSchema);
                        cmdSchema.CommandTimeout = 0;
                        cmdSchema.Parameters.AddWithValue("?", cnTableName);
                        OdbcDataAdapter daSchema = new OdbcDataAdapter(cmdSchema);
                        daSchema.Fill(dschema);
                        cmdconnSchema.Close();

                        dt = new DataTable();
                        dt.TableName = cnTableName;
                        for (int dd = 0; dd < dschema.Tables[0].Rows.Count; dd++)
                        {
                            dt.Columns.Add(dschema.Tables[0].Rows[dd]["COLUMN_NAME"].ToString());
                        }

                        // A map ColumnName missing from the schema makes the indexer throw, which
                        // ends in the catch with false.
                        if (rowArray.Length >= 1)
                        {
                            DataRow newRow = dt.NewRow();
                            foreach (DataRow row in rowArray)
                            {
                                cnColumnName = row["ColumnName"].ToString();
                                newRow[cnColumnName] = row["NewValue"].ToString();
                            }
                            dt.Rows.Add(newRow);
                        }
                        dsM.Tables.Add(dt);
                    }

                    String strColumns;
                    String strValues;
                    String strLogValue;

                    con.Open();
                    // Everything from here to the commit, including the ERPCode lookup and the
                    // auditlog insert, shares this connection and transaction.
                    tran = con.BeginTransaction(IsolationLevel.ReadUncommitted);
                    cmd.Connection = con;
                    cmd.Transaction = tran;

                    for (int i = 0; i < dsM.Tables.Count; i++)
                    {
                        for (int j = 0; j < dsM.Tables[i].Rows.Count; j++)
                        {
                            strColumns = String.Empty;
                            strValues = String.Empty;
                            strDateSql = string.Empty;
                            strLogValue = "";
                            strSqlQry = string.Empty;
                            // The SQL uses positional "?" markers, so each list must receive
                            // values in the same order its markers are appended.
                            List<string> insertValues = new List<string>();
                            List<string> updateValues = new List<string>();
                            List<string> queryValues = new List<string>();

                            for (int k = 0; k < dsM.Tables[i].Columns.Count; k++)
                            {
                                // The ID column of ShelfHire always goes into the insert with
                                // strId. It is never put in the update SET list.
                                if (dsM.Tables[i].TableName.ToUpper() == "SHELFHIRE" && dsM.Tables[i].Columns[k].ColumnName.ToUpper() == "ID")
                                {
                                    strColumns = strColumns + dsM.Tables[i].Columns[k].ColumnName.ToUpper() + ",";
                                    strValues = strValues + "?,";
                                    insertValues.Add(strId);
                                    strLogValue = strLogValue + "Id : " + strId + ",";
                                }
                                else if (dsM.Tables[i].Rows[j][k].ToString() != "")
                                {
                                    //Inseting Padded '0' at the left to Selsalix code
                                    if (dsM.Tables[i].Columns[k].ColumnName.ToUpper() == "CUSTOMERID")
                                    {
                                        // A 7-character customer code is resolved through
                                        // PCustomer.ERPCode. Convert.ToString of a missing result
                                        // gives "", which is then stored.
                                        conditionField = dsM.Tables[i].Rows[j][k].ToString();

                                        if (conditionField.Length == 7)
                                        {
                                            String sqlStrCustomer = "select CustomerId from PCustomer where ERPCode = ?";
                                            cmd.CommandText = sqlStrCustomer;
                                            cmd.CommandTimeout = 0;
                                            cmd.Parameters.Clear();
                                            cmd.Parameters.AddWithValue("?", conditionField);
                                            strValue = Convert.ToString(cmd.ExecuteScalar());
                                        }
                                        else
                                        {
                                            // Other codes are padded to 15 digits, so "4521"
                                            // becomes "000000000004521".
                                            strValue = dsM.Tables[i].Rows[j][k].ToString().PadLeft(15, '0');
                                        }
                                    }
                                    else
                                    {
                                        strValue = dsM.Tables[i].Rows[j][k].ToString();
                                    }

                                    strColumns = strColumns + dsM.Tables[i].Columns[k].ColumnName + ",";

                                    strValues = strValues + "?,";
                                    insertValues.Add(strValue);

                                    strLogValue = strLogValue + dsM.Tables[i].Columns[k].ColumnName + " : " + strValue + ",";

                                    strDateSql = strDateSql + dsM.Tables[i].Columns[k].ColumnName + " = ?,";
                                    updateValues.Add(strValue);

                                }
                                else if (dsM.Tables[i].Rows[j][k] != DBNull.Value)
                                {
                                    strDateSql = strDateSql + dsM.Tables[i].Columns[k].ColumnName + " = NULL,";
                                }
                            }
                            // The server time is read once per row and written as a literal
                            // LASTEDITDATE in the insert.
                            d = Convert.ToDateTime(cmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select getdate()"));
                            // These four columns appear only in the insert; an update changes none
                            // of them.
                            strColumns = strColumns + "NotificationSendDate,NotificationSendFlag,LASTEDITDATE,LASTEDITEDBYID,";
                            strValues = strValues + "'1900-01-01 00:00:00.000','False','" + d.ToString("yyyy-MM-dd HH:mm:ss") + "',?,";
                            insertValues.Add(strLoginId ?? "");
                            // Each builder ends with a comma, which these lines trim. strColumns
                            // is never empty here because the fixed columns were just added.
                            if (strColumns.Length > 0)
                            {
                                strColumns = strColumns.Substring(0, strColumns.Length - 1);
                            }
                            if (strValues.Length > 0)
                            {
                                strValues = strValues.Substring(0, strValues.Length - 1);
                            }
                            if (strDateSql.Length > 0)
                            {
                                strDateSql = strDateSql.Substring(0, strDateSql.Length - 1);
                            }
                            if (strLogValue.Length > 0)
                            {
                                strLogValue = strLogValue.Substring(0, strLogValue.Length - 1);
                            }

                            strSqlQry = string.Empty;


                            // Edit mode runs an UPDATE with the record id as the last marker. If
                            // nothing is in the SET list, no statement runs.
                            if (Request.QueryString["Id"] != "" && Request.QueryString["Id"] != null)
                            {
                                if (strDateSql != "")
                                {
                                    strSqlQry = "Update " + dsM.Tables[i].TableName + " set " + strDateSql + " where Id=?";
                                    // queryValues becomes the same list object as updateValues, so
                                    // the id is appended to both.
                                    queryValues = updateValues;
                                    queryValues.Add(Request.QueryString["Id"].ToString());
                                }
                            }
                            else if (strColumns != "")
                            {
                                strSqlQry = "Insert into " + dsM.Tables[i].TableName + " (" + strColumns + ") Values(" + strValues + ") ";
                                queryValues = insertValues;
                            }

                            if (strSqlQry != "")
                            {
                                cmd.CommandText = strSqlQry;
                                cmd.CommandTimeout = 0;
                                cmd.Parameters.Clear();
                                foreach (string queryValue in queryValues)
                                {
                                    cmd.Parameters.AddWithValue("?", queryValue);
                                }
                                cmd.ExecuteNonQuery();


                                // The auditlog row is written in the same transaction, so a
                                // rollback removes it together with the change.
                                if (strLogValue != "")
                                {

                                    strLogValue = "Insert " + dsM.Tables[i].TableName + " through ShelfAllocationDetails page with values," + strLogValue;
                                    strSqlQry = "insert into auditlog(SessionId,UserId,LogOfChanges,TimeOfChanges) values(?,?,?,convert(varchar,getdate(),120))";
                                    cmd.CommandText = strSqlQry;
                                    cmd.Parameters.Clear();
                                    cmd.Parameters.AddWithValue("?", Session.SessionID);
                                    cmd.Parameters.AddWithValue("?", (String)Session["UserId"]);
                                    cmd.Parameters.AddWithValue("?", strLogValue);
                                    cmd.ExecuteNonQuery();
                                }
                                strSqlQry = string.Empty;
                            }
                        }
                    }
                    // The connection closes after commit. LogEntry gets an empty operation type
                    // and decides between Update and Insert from the query string.
                    tran.Commit();
                    if (con.State == ConnectionState.Open) con.Close();

                    LogEntry(dtMasterInfo, strId, "");

                    strSqlQry = string.Empty;
                }
                else
                    lblErrorMsg.Text = "Error while updating data,please contact admin.";
            }
            catch (Exception ex)
            {
                // The second log line records the SQL that was being built or run when the failure
                // happened.
                exp.WriteToLog("ShelfAllocationDetails ASPX.CS, UpdateMaster function", ex.ToString());
                exp.WriteToLog("ShelfAllocationDetails ASPX.CS, UpdateMaster function", strSqlQry);
                retVal = false;

                // Rollback undoes the main statement and the auditlog row. Rows written by
                // WriteToSelsalixAuditLog on their own connections stay.
                if (tran != null)
                {
                    tran.Rollback();
                }
                lblErrorMsg.Text = "Error while updating data,please contact admin.";
            }
            return retVal;
        }

        /// <summary>
        /// Builds old and new value strings from rows whose trimmed OldValue and NewValue differ.
        /// The format is table name, a marker, then "[column:value;...]", with "&lt;&gt;" between
        /// tables. strAfterValue collects old values and strBeforeValue collects new ones. For
        /// example, if OutletName changes from "A" to "B" and nothing else changes, an update gives
        /// old "ShelfHire_I_[OutletName:A]" and new "ShelfHire_I_[OutletName:B]". A row with a
        /// GroupId is labelled by GroupId in place of ColumnName.
        /// </summary>
        private void LogEntry(DataTable MasterData, String MasterId, String strOperationType)
        {
            String strAfterValue = string.Empty;
            String strBeforeValue = string.Empty;
            try
            {
                DataView dv = MasterData.DefaultView;
                // Sorting by table keeps each table's rows together, so a table change in the loop
                // closes the previous group.
                dv.Sort = "TableName asc";
                DataTable sortedDT = dv.ToTable();

                string strNewValue = "";
                string strOldValue = "";
                string strPreTableName = "";
                string strTableName = "";
                strAfterValue = "";
                strBeforeValue = "";

                if (!string.IsNullOrEmpty(Request.QueryString["Id"]))
                {
                    // An id with no operation type means an update, which records both old and new
                    // values. Earlier tables get "_U_" and the last table gets "_I_".
                    if (strOperationType.Trim() == "")
                    {
                        strOperationType = "Update";
                        for (int j = 0; j < sortedDT.Rows.Count; j++)
                        {
                            strTableName = sortedDT.Rows[j]["TableName"].ToString().Trim();

                            if (!string.IsNullOrEmpty(strPreTableName) && strPreTableName.Trim().ToUpper() != strTableName.Trim().ToUpper())
                            {
                                if (strAfterValue.Length > 0)
                                {
                                    strAfterValue = strAfterValue.Substring(0, strAfterValue.Length - 1);
                                    strOldValue = strOldValue + strPreTableName + "_U_[" + strAfterValue + "]<>";
                                    strAfterValue = "";
                                }
                                if (strBeforeValue.Length > 0)
                                {
                                    strBeforeValue = strBeforeValue.Substring(0, strBeforeValue.Length - 1);

                                    strNewValue = strNewValue + strPreTableName + "_U_[" + strBeforeValue + "]<>";
                                    strBeforeValue = "";
                                }
                            }

                            if (sortedDT.Rows[j]["OldValue"].ToString().Trim() != sortedDT.Rows[j]["NewValue"].ToString().Trim())
                            {
                                if (sortedDT.Rows[j]["GroupId"].ToString().Trim() != "")
                                {
                                    strAfterValue = strAfterValue + sortedDT.Rows[j]["GroupId"].ToString().Trim() + ":"
                                                + sortedDT.Rows[j]["OldValue"].ToString().Trim() + ";";

                                    strBeforeValue = strBeforeValue + sortedDT.Rows[j]["GroupId"].ToString().Trim() + ":"
                                                + sortedDT.Rows[j]["NewValue"].ToString().Trim() + ";";
                                }
                                else
                                {
                                    strAfterValue = strAfterValue + sortedDT.Rows[j]["ColumnName"].ToString().Trim() + ":"
                                                + sortedDT.Rows[j]["OldValue"].ToString().Trim() + ";";

                                    strBeforeValue = strBeforeValue + sortedDT.Rows[j]["ColumnName"].ToString().Trim() + ":"
                                                + sortedDT.Rows[j]["NewValue"].ToString().Trim() + ";";
                                }
                            }

                            strPreTableName = strTableName;
                        }
                        if (strAfterValue.Length > 0)
                        {
                            strAfterValue = strAfterValue.Substring(0, strAfterValue.Length - 1);
                            strOldValue = strOldValue + strPreTableName + "_I_[" + strAfterValue + "]";
                        }
                        else
                        {
                            // This branch strips the "<>" left by the previous table. When nothing
                            // changed at all both strings are empty, Substring(0, -2) throws, and
                            // the catch logs it, so no audit row is written.
                            strOldValue = strOldValue.Substring(0, strOldValue.Length - 2);
                        }
                        if (strBeforeValue.Length > 0)
                        {
                            strBeforeValue = strBeforeValue.Substring(0, strBeforeValue.Length - 1);

                            strNewValue = strNewValue + strPreTableName + "_I_[" + strBeforeValue + "]";
                        }
                        else
                        {
                            strNewValue = strNewValue.Substring(0, strNewValue.Length - 2);
                        }
                    }
                    else
                    {
                        // With an operation type passed in, such as "Delete", only old values are
                        // gathered and strNewValue stays empty.
                        for (int j = 0; j < sortedDT.Rows.Count; j++)
                        {
                            strTableName = sortedDT.Rows[j]["TableName"].ToString().Trim();

                            if (!string.IsNullOrEmpty(strPreTableName) && strPreTableName.Trim().ToUpper() != strTableName.Trim().ToUpper())
                            {
                                if (strAfterValue.Length > 0)
                                {
                                    strAfterValue = strAfterValue.Substring(0, strAfterValue.Length - 1);
                                }

                                strOldValue = strOldValue + strPreTableName + "_I_[" + strAfterValue + "]<>";
                                strAfterValue = "";
                            }


                            if (sortedDT.Rows[j]["OldValue"].ToString().Trim() != sortedDT.Rows[j]["NewValue"].ToString().Trim())
                            {
                                if (sortedDT.Rows[j]["GroupId"].ToString().Trim() != "")
                                {
                                    strAfterValue = strAfterValue + sortedDT.Rows[j]["GroupId"].ToString().Trim() + ":"
                                                + sortedDT.Rows[j]["OldValue"].ToString().Trim() + ";";
                                }
                                else
                                {
                                    strAfterValue = strAfterValue + sortedDT.Rows[j]["ColumnName"].ToString().Trim() + ":"
                                                + sortedDT.Rows[j]["OldValue"].ToString().Trim() + ";";
                                }
                            }

                            strPreTableName = strTableName;
                        }
                        if (strAfterValue.Length > 0)
                        {
                            strAfterValue = strAfterValue.Substring(0, strAfterValue.Length - 1);
                        }
                        strOldValue = strOldValue + strPreTableName + "_I_[" + strAfterValue + "]";
                    }
                }
                else
                {
                    // Without an id the operation is an insert and only new values are gathered.
                    // Even with no changes, strNewValue is at least "ShelfHire_I_[]", so a row is
                    // always written.
                    strOperationType = "Insert";
                    strAfterValue = "";
                    for (int j = 0; j < sortedDT.Rows.Count; j++)
                    {
                        strTableName = sortedDT.Rows[j]["TableName"].ToString().Trim();

                        if (!string.IsNullOrEmpty(strPreTableName) && strPreTableName.Trim().ToUpper() != strTableName.Trim().ToUpper())
                        {
                            if (strBeforeValue.Length > 0)
                            {
                                strBeforeValue = strBeforeValue.Substring(0, strBeforeValue.Length - 1);
                            }
                            strNewValue = strNewValue + strPreTableName + "_I_[" + strBeforeValue + "]<>";
                            strBeforeValue = "";
                        }

                        if (sortedDT.Rows[j]["OldValue"].ToString().Trim() != sortedDT.Rows[j]["NewValue"].ToString().Trim())
                        {
                            if (sortedDT.Rows[j]["GroupId"].ToString().Trim() != "")
                            {

                                strBeforeValue = strBeforeValue + sortedDT.Rows[j]["GroupId"].ToString().Trim() + ":"
                                            + sortedDT.Rows[j]["NewValue"].ToString().Trim() + ";";
                            }
                            else
                            {
                                strBeforeValue = strBeforeValue + sortedDT.Rows[j]["ColumnName"].ToString().Trim() + ":"
                                            + sortedDT.Rows[j]["NewValue"].ToString().Trim() + ";";
                            }
                        }
                        strPreTableName = strTableName;
                    }
                    if (strBeforeValue.Length > 0)
                    {
                        strBeforeValue = strBeforeValue.Substring(0, strBeforeValue.Length - 1);
                    }
                    strNewValue = strNewValue + strPreTableName + "_I_[" + strBeforeValue + "]";
                }


                // A row is written when either side has content; the change description is left
                // empty.
                if (!(string.IsNullOrEmpty(strOldValue)) || !(string.IsNullOrEmpty(strNewValue)))
                {
                    WriteToSelsalixAuditLog("", MasterId, strOldValue, strNewValue, strOperationType);
                }
            }
            catch (Exception ex)
            {
                exp.WriteToLog("ShelfAllocationDetails ASPX.CS, LogEntry function", ex.ToString());
            }
        }

        /// <summary>
        /// Closes the window through script without saving, and clears the before-values session
        /// entry.
        /// </summary>
        protected void btnCancel_Click(object sender, EventArgs e)
        {
            Response.Write("<script language='javascript'> {self.window.close();} </script>");
            Session.Remove("valuesBeforeOperation");

        }

        /// <summary>
        /// Deletes the record named by the query id in a transaction, records marker rows and old
        /// values, then closes the window on success.
        /// </summary>
        protected void btnDelete_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            OdbcConnection conn = null;
            OdbcCommand cmd = null;
            OdbcTransaction tran = null;
            SqlConnection sqlCon = null;

            try
            {
                
                Session["ErrorLocation"] = "ShelfAllocationDetails ASPX.CS Class, btnDelete_Click Event";
                Session["ErrorPosition"] = "Before OdbcConnection";

                conn = new OdbcConnection();
                conn.ConnectionString = ConfigurationManager.AppSettings["ConnectionString"];
                conn.Open();

                Session["ErrorPosition"] = "After OdbcConnection";

                cmd = new OdbcCommand();
                tran = conn.BeginTransaction();

                Session["ErrorPosition"] = "After BeginTransaction";


                cmd.Connection = conn;
                cmd.Transaction = tran;
                String strSqlQry;

                sqlCon = new SqlConnection(strSqlConn);
                sqlCon.Open();


                // The marker row is written on its own connection before the delete, so it stays
                // even if the delete rolls back.
                WriteToSelsalixAuditLog("Logging in for Shelf Hire Delete");


                strSqlQry = "DELETE FROM ShelfHire WHERE id=  ?";
                valuesAfterOperation = "After Deleted Record From ShelfHire with Id " + Request.QueryString["Id"];

                cmd.CommandText = strSqlQry;
                cmd.Parameters.Clear();
                // The id is taken straight from the query string; in add mode the delete button is
                // hidden, so an id is expected here.
                cmd.Parameters.AddWithValue("?", Request.QueryString["Id"]);

                cmd.ExecuteNonQuery();

                // The summary is sent to AddToAuditLog before the transaction commits.
                areaObj.AddToAuditLog(ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID, (String)Session["UserId"], valuesAfterOperation,
                      System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));

                tran.Commit();


                // LogEntry with "Delete" records the map rows whose old and new values differ,
                // using the copy kept in ViewState.
                dtMasterInfo = ((DataTable)ViewState["dtMasterInfo"]);

                LogEntry(dtMasterInfo, Request.QueryString["Id"], "Delete");

                WriteToSelsalixAuditLog("Logging out for Shelf Hire Delete");


            }
            catch (OdbcException ex1)
            {
                exp.WriteToLog("ShelfAllocationDetails ASPX.CS Class, btnDelete_Click Event", ex1.ToString());
                if (tran != null)
                {
                    tran.Rollback();
                }
                WriteToSelsalixAuditLog("Logging out for Shelf Hire Delete with Exception");
                // The raw error message is written into the response above the page, and the label
                // blocks the close script.
                Response.Write("Can't Delete Record !" + ex1.Message.ToString());
                lblErrorMsg.Text = "Can't Delete Record !";
            }
            finally
            {
                if (sqlCon != null)
                {
                    sqlCon.Dispose();
                }
                if (conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }
                Session.Remove("valuesBeforeOperation");
            }
            // An empty label means the delete committed, so the opener's btnSelectedRecord is
            // clicked and this window closes.
            if (lblErrorMsg.Text == "")
            {
                Response.Write("<script language='javascript'> {window.opener.document.getElementById('btnSelectedRecord').click();self.window.close();} </script>");
            }
        }

    }
}
