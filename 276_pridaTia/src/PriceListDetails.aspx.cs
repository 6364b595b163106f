/*
 * Lets a user create or edit a price list: one header row in PriceListMaster (description,
 * applicability, remarks, supporting files) and its item rate lines in PriceListDetails. Page_Load
 * checks the user's access and reads a comma-separated list of extra rate column names from
 * SETTINGS. It builds one text box per name in PanelRate on every request, and on first load adds
 * any missing rate columns to PriceListDetails and loads the stored lines. Line edits never touch
 * the database: btSaveDetails_Click and the grid commands change DataTables kept in Session
 * (working lines, an original snapshot, deleted lines and an audit change log). btnSave_Click then
 * writes the header and rewrites the lines in one transaction, writes audit entries, saves or
 * retires attached files, refreshes the opener window and closes this one.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Configuration;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Text.RegularExpressions;

namespace pridaTia
{
    public partial class PriceListDetails : System.Web.UI.Page
    {

        /// <summary>
        /// Helper objects; the calls used from them here are WriteToLog, getLabelName, GetIntID,
        /// ReturnScaler and AddToAuditLog.
        /// </summary>
        Export exp = new Export();
        GenClass genObj = new GenClass();
        AreaTree areaObj = new AreaTree();
        /// <summary>
        /// Label text for items, used to build the item name caption, the watermark and one error
        /// message.
        /// </summary>
        string ItemRCMName = string.Empty;
        string query = string.Empty;
        bool insertFlag = true;
        /// <summary>
        /// Value of the ID query-string argument. An empty string means there is no stored header,
        /// so the load query finds nothing and the page runs in insert mode. SaveFilesToFolder
        /// fills it from MaxId after an insert so that file names get the new id as prefix.
        /// </summary>
        string PriceListID = string.Empty;
        /// <summary>
        /// Header id used for writes: in insert mode the value GetIntID returns for the MAX(ID)
        /// query, in edit mode the id kept in Session["MaxId"]. It becomes the PriceListID of every
        /// detail row written.
        /// </summary>
        int MaxId;
        /// <summary>
        /// Sequence value stored with a newly inserted header, taken from GetIntID for the
        /// MAX(Sequence) query.
        /// </summary>
        int MaxSequence;
        /// <summary>
        /// These four tables start empty on every request; their real contents live in Session and
        /// each handler reloads them from there before use. The Original table is the snapshot
        /// taken at first load, used for audit old values and to decide whether a deleted line was
        /// stored in the database.
        /// </summary>
        DataTable dtPriceListDetailsOriginal = new DataTable();
        DataTable dtPriceListDetails = new DataTable();
        /// <summary>
        /// Stored lines removed during this edit; after a successful save each one is passed to
        /// prUpdateTransactionTableForPriceList.
        /// </summary>
        DataTable dtPriceListDetailsDelete = new DataTable();
        /// <summary>
        /// Audit rows (PriceListID, OldValue, NewValue, Action) collected while editing and written
        /// to the audit log only after the save transaction commits.
        /// </summary>
        DataTable dtPriceListDetailsChanges = new DataTable();
        /// <summary>
        /// Result of the first-load query; Tables[0] holds the header fields and all lines.
        /// </summary>
        DataSet dsPriceList = new DataSet();
        string oldValue = string.Empty;
        string newValue = string.Empty;
        /// <summary>
        /// Comma-separated extra rate column names from the SETTINGS row PriceListRate, for example
        /// "Retail,Wholesale"; null or empty means only RatePerUnit is used. Each name serves at
        /// once as a text box id suffix, a DataTable column and a PriceListDetails column, so it
        /// must be a valid column name.
        /// </summary>
        string strPriceListRateName = string.Empty;
        string strColumnName = string.Empty;
        /// <summary>
        /// Extra rate names that fix the INSERT column and parameter lists in btnSave_Click; an
        /// empty array gives the three-column insert.
        /// </summary>
        string[] arrInserCol;
        string[] arrPriceListRate;
        /// <summary>
        /// Command field reused by many methods; several methods call Parameters.Clear on it before
        /// replacing it, so it must already hold a command by then.
        /// </summary>
        OdbcCommand cmd;
        /// <summary>
        /// Connection shared by most queries on this page. Callers open it when it is closed; some
        /// close it afterwards, while others (GetRemarkField, CreateControlsForFiles) leave it open
        /// for later steps of the same request.
        /// </summary>
        OdbcConnection conn = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
        OdbcConnection conUrl;
        OdbcCommand cmdUrl, cm;
        /// <summary>
        /// Remarks text sent by the edit-mode save; set from the posted text box and then, for an
        /// existing list, from the database by GetRemarkField.
        /// </summary>
        string remarkField = String.Empty;
        /// <summary>
        /// Selects which login page the load-time error handler redirects to.
        /// </summary>
        bool _IsOktaLogin = Convert.ToBoolean(ConfigurationManager.AppSettings["IsOktaLogin"]);

        protected void ucId_Init(object sender, EventArgs e)
        {
            ucId.Redirect();

        }
        /// <summary>
        /// Set when Page_Load redirects an unauthorized user. Redirect with endResponse false does
        /// not stop the page, so ASP.NET still raises the postback event handlers; each handler
        /// checks this flag first and returns.
        /// </summary>
        private bool isAccessDenied;
        /// <summary>
        /// Runs on every request before the event handlers: access check, rate names, file links
        /// and rate text boxes. Only the first load also adds missing rate columns, prepares the
        /// Session tables and fills the form.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            // Get the permission from the database.
            try
            {
                // Access rule: cm looks for the rights row linking the logged-in user to this
                // page's CONTROLMASTER entry, and cmdUrl checks that the page has a CONTROLMASTER
                // entry at all. The redirect happens only when the page has an entry and the user
                // has no rights row for it.
                conUrl = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
                string strCurPageName = HttpContext.Current.Request.FilePath;
                if (conUrl.State == ConnectionState.Closed)
                    conUrl.Open();

                query = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and UserId = ? and CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";
                cm = new OdbcCommand(query, conUrl);
                cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["LoginId"];
                // The Url key is the request path with every slash removed, e.g.
                // "/PriceListDetails.aspx" becomes "PriceListDetails.aspx" and
                // "/app/PriceListDetails.aspx" becomes "appPriceListDetails.aspx".
                cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = strCurPageName.Replace("/", "");
                cmdUrl = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", conUrl);
                cmdUrl.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = strCurPageName.Replace("/", "");
                if (cm.ExecuteScalar() == null && cmdUrl.ExecuteScalar() != null)
                {
                    // Redirect without ending the response and complete the request so no
                    // exception is thrown; the page code still runs on, which is why the flag is
                    // set and the method returns.
                    Response.Redirect("Menu.aspx", false);
                    Context.ApplicationInstance.CompleteRequest();
                    isAccessDenied = true;
                    conUrl.Close();
                    return;
                }
                conUrl.Close();
                exp.WriteToLog("PriceListDetails.aspx.cs :Page Load ", "");
            }
            catch (Exception x)
            {
                // Any exception in the access check, such as a database error, sends the user to
                // the login page chosen by _IsOktaLogin.
                if (_IsOktaLogin) { Response.Redirect("DefaultOkta.aspx"); }
                else { Response.Redirect("DynamicLogin.html"); }
                exp.WriteToLog("PriceListDetails.aspx.cs :Page Load ", x.ToString());

            }

            try
            {

                // Both ID in the query string and ItemClassificationCriteria in Session are
                // required here; if either is missing, ToString throws a NullReferenceException,
                // which the OdbcException handler of this block does not catch.
                PriceListID = Request.QueryString["ID"].ToString();
                // Posted remarks; for an existing list GetRemarkField below sets both this field
                // and the text box to the stored value on every request.
                remarkField = txtRemarks.Text;
                aceCname.ContextKey = Session["ItemClassificationCriteria"].ToString();

                int remarksCount = 0;
                // ExecuteScalar returns null when the settings row is absent; the cast keeps null
                // and the IsNullOrEmpty checks treat it like an empty list.
                query = "select name from settings where id='PriceListRate'";
                conn.Open();
                cmd = new OdbcCommand(query, conn);
                cmd.CommandTimeout = 0;
                strPriceListRateName = (string)cmd.ExecuteScalar();
                conn.Close();
                lblMessage.Text = "";

                // For an existing list the file links and remarks are loaded on every request,
                // postbacks included, because dynamically added LinkButtons must exist again for
                // their Click events to fire.
                if (PriceListID != "")
                {
                    CreateControlsForFiles();
                    GetRemarkField();
                }

                // The rate text boxes are recreated on every request, before any event handler
                // runs, so posted values are restored into them and handlers can find them with
                // PanelRate.FindControl.
                if (!String.IsNullOrEmpty(strPriceListRateName))
                {
                    PanelRate.Visible = true;
                    arrPriceListRate = strPriceListRateName.Split(',');

                    HtmlTable tblDynamicPriceList = new HtmlTable();

                    for (int i = 0; i < arrPriceListRate.Length; i++)
                    {
                        HtmlTableRow rowDynamicPriceList = new HtmlTableRow();
                       
                        
                        rowDynamicPriceList.EnableViewState = true;
                        rowDynamicPriceList.Attributes.Add("runat", "server");

                        HtmlTableCell lblcell = new HtmlTableCell();
                        lblcell.Width = "138px";
                        lblcell.Align = "Left";

                        Label lbl = new Label();
                        // Ids must be unique within the panel: labels use the index (lbl0, lbl1,
                        // ...), text boxes use the rate name.
                        lbl.ID = "lbl" + i.ToString();
                        lbl.Text = arrPriceListRate[i].ToString() + " : ";
                        lbl.CssClass = "tblLabel";
                        lbl.EnableViewState = true;
                        lbl.Attributes.Add("runat", "server");



                        lblcell.Controls.Add(lbl);
                        rowDynamicPriceList.Cells.Add(lblcell);
                        

                        HtmlTableCell txtcell = new HtmlTableCell();
                        TextBox txt = new TextBox();
                        // Handlers look a box up by this exact id, e.g. rate "Retail" gives
                        // txt_Retail; a name repeated in the setting would give duplicate control
                        // ids.
                        txt.ID = "txt_" + arrPriceListRate[i].ToString();
                        txt.CssClass = "txtbox";                                              
                        txt.Width = 150;
                        txt.EnableViewState = true;
                        txt.Attributes.Add("runat", "server");
                        txt.Text = "";

                        txtcell.Controls.Add(txt);
                        rowDynamicPriceList.Cells.Add(txtcell);

                        tblDynamicPriceList.Rows.Add(rowDynamicPriceList);
                    }
                    
                    PanelRate.Controls.Add(tblDynamicPriceList);
                }

                // Schema check, table shapes and form values are set only on first load; postbacks
                // keep them through Session and ViewState.
                if (!this.IsPostBack)
                {

                    if (!String.IsNullOrEmpty(strPriceListRateName))
                    {

                        // Works on a copy so names can be removed while the loop walks the
                        // original array by index. A name is dropped when INFORMATION_SCHEMA
                        // already lists it as a PriceListDetails column (compared
                        // case-insensitively); what remains are the missing columns, e.g. setting
                        // "A,B" with column A present leaves ["B"].
                        var arrPriceListRatelist = new List<string>(arrPriceListRate);

                        for (int i = 0, n = arrPriceListRatelist.Count; i < n; i++)
                        {
                            query = "SELECT Top 1 COLUMN_NAME FROM INFORMATION_SCHEMA.COLUMNS WHERE[TABLE_NAME] = 'PriceListDetails' AND[COLUMN_NAME] = ?";

                            if (conn.State == ConnectionState.Closed)
                                conn.Open();
                            cmd = new OdbcCommand(query, conn);
                            cmd.Parameters.Add(new OdbcParameter("COLUMN_NAME", OdbcType.VarChar)).Value = arrPriceListRate[i].ToString();
                            cmd.CommandTimeout = 0;
                            strColumnName = (string)cmd.ExecuteScalar();
                            if (!string.IsNullOrEmpty(strColumnName) && arrPriceListRate[i].ToString().ToUpper() == strColumnName.ToUpper())
                                arrPriceListRatelist.Remove(arrPriceListRate[i]);
                            conn.Close();
                        }
                        arrPriceListRate = arrPriceListRatelist.ToArray();

                        // Each missing rate name is added as a numeric(18,2) column, so every name
                        // in the setting exists as a column before the SELECT below reads it.
                        if (arrPriceListRate.Length > 0)
                        {
                            for (int a = 0; a < arrPriceListRate.Length; a++)
                            {
                                // A column name cannot be passed as a parameter in DDL, so the
                                // setting text goes into the statement as it is.
                                query = "ALTER TABLE PriceListDetails ADD " + arrPriceListRate[a].ToString() + " numeric(18,2)";
                                conn.Open();
                                cmd = new OdbcCommand(query, conn);
                                cmd.CommandTimeout = 0;
                                cmd.ExecuteNonQuery();
                                conn.Close();
                            }
                        }

                    }
                    lblMessage.Text = string.Empty;
                    // Edit mode with the query-string id is the default; the load result below
                    // either confirms it or switches to insert mode.
                    Session["insertFlag"] = false;
                    Session["MaxId"] = PriceListID;
                    ItemRCMName = genObj.getLabelName("ITEM");
                    // Drops the last two characters of the ITEM label before adding " Name"; a
                    // label of 7 characters keeps its first 5, and one shorter than 2 characters
                    // makes Substring throw.
                    lblDetailsItem.Text = ItemRCMName.Substring(0, ItemRCMName.Length - 2) + " Name";
                    TextBoxWatermarkExtender1.WatermarkText = "Enter " + ItemRCMName.Substring(0, ItemRCMName.Length - 2) + " Name";
                    // Local row key, not a database column: grid commands and Select filters find
                    // lines by it. Rows merged in below get consecutive numbers from this counter
                    // starting at 1, and lines added later continue the sequence.
                    DataColumn autonumber = new DataColumn("ID",typeof(int));
                    autonumber.AutoIncrement = true;
                    autonumber.AutoIncrementSeed = 1;
                    autonumber.AutoIncrementStep = 1;
                    dtPriceListDetails.Columns.Add(autonumber);
                    dtPriceListDetails.Columns.Add("PriceListID", typeof(int));                   
                    dtPriceListDetails.Columns.Add("PriceListDescription");
                    dtPriceListDetails.Columns.Add("ItemID");
                    dtPriceListDetails.Columns.Add("ItemName");
                    dtPriceListDetails.Columns.Add("RatePerUnit", typeof(decimal));
                    // One decimal column per extra rate name, matching the columns added to the
                    // SELECT below.
                    if (!String.IsNullOrEmpty(strPriceListRateName))
                    {
                        arrPriceListRate = strPriceListRateName.Split(',');
                        for (int i = 0; i < arrPriceListRate.Length; i++)
                        {
                            dtPriceListDetails.Columns.Add(arrPriceListRate[i], typeof(decimal));
                        }
                    }



                    // Same shape minus the local ID; a row lands here only when a stored line is
                    // deleted in edit mode.
                    dtPriceListDetailsDelete.Columns.Add("PriceListID", typeof(int));                   
                    dtPriceListDetailsDelete.Columns.Add("PriceListDescription");
                    dtPriceListDetailsDelete.Columns.Add("ItemID");
                    dtPriceListDetailsDelete.Columns.Add("ItemName");
                    dtPriceListDetailsDelete.Columns.Add("RatePerUnit", typeof(decimal));
                    if (!String.IsNullOrEmpty(strPriceListRateName))
                    {
                        arrPriceListRate = strPriceListRateName.Split(',');
                        for (int i = 0; i < arrPriceListRate.Length; i++)
                        {
                            dtPriceListDetailsDelete.Columns.Add(arrPriceListRate[i], typeof(decimal));
                        }
                    }
                    Session["dtPriceListDetailsDelete"] = dtPriceListDetailsDelete;

                    // Rows are added positionally as (0, old text, new text, action name).
                    dtPriceListDetailsChanges.Columns.Add("PriceListID", typeof(int));
                    dtPriceListDetailsChanges.Columns.Add("OldValue");
                    dtPriceListDetailsChanges.Columns.Add("NewValue");
                    dtPriceListDetailsChanges.Columns.Add("Action");
                    Session["dtPriceListDetailsChanges"] = dtPriceListDetailsChanges;

                    if (!String.IsNullOrEmpty(strPriceListRateName))
                    {
                        // Builds the extra column list for the SELECT and removes the trailing
                        // comma, e.g. "A,B" gives "PriceListDetails.A,PriceListDetails.B".
                        StringBuilder sb = new StringBuilder();
                        arrPriceListRate = strPriceListRateName.Split(',');
                        for (int i = 0; i < arrPriceListRate.Length; i++)
                        {
                            sb.Append("PriceListDetails.").Append(arrPriceListRate[i]).Append(",");
                        }
                        sb = sb.Remove(sb.Length - 1, 1);
                        string query1 = "select PriceListMaster.ID as PriceListID,PriceListMaster.PriceListDescription,PriceListMaster.Applicability," +
                         "PriceListDetails.ItemID,Pitem.Item + '(' + Pitem.ItemAlias + ')' as ItemName" +
                         ",PriceListDetails.RatePerUnit," + sb ;
                         // Inner joins mean only a header with at least one detail line whose item
                         // exists in pitem returns rows.
                         query = query1 + " from PriceListMaster,PriceListDetails,pitem where PriceListMaster.ID = PriceListDetails.PriceListID and PriceListDetails.ItemID = pitem.ItemID and PriceListMaster.ID =?";
                        cmd = new OdbcCommand(query, conn);
                        if (conn.State == ConnectionState.Closed)
                            conn.Open();
                        cmd.Parameters.Add(new OdbcParameter("PriceListID", OdbcType.VarChar)).Value = PriceListID;
                    }
                    else
                    {
                        query = "select PriceListMaster.ID as PriceListID,PriceListMaster.PriceListDescription,PriceListMaster.Applicability," +
                         "PriceListDetails.ItemID,Pitem.Item + '(' + Pitem.ItemAlias + ')' as ItemName" +
                         ",PriceListDetails.RatePerUnit from PriceListMaster,PriceListDetails,pitem where PriceListMaster.ID = PriceListDetails.PriceListID and PriceListDetails.ItemID = pitem.ItemID and PriceListMaster.ID =?";
                        cmd = new OdbcCommand(query, conn);
                        cmd.Parameters.Add(new OdbcParameter("PriceListID", OdbcType.VarChar)).Value = PriceListID;
                    }

                    // Fill works whether or not conn is open: it opens a closed connection itself
                    // and closes it afterwards.
                    DataSet ds = new DataSet();
                    OdbcDataAdapter da = new OdbcDataAdapter(cmd);
                    da.SelectCommand.CommandTimeout = 0;
                    da.Fill(ds);
                    dsPriceList = ds;

                    if (dsPriceList != null && dsPriceList.Tables[0].Rows.Count > 0)
                    {
                        Session["insertFlag"] = false;
                        // Session["MaxId"] carries the header id to btnSave_Click, which reads it
                        // in edit mode.
                        Session["MaxId"] = dsPriceList.Tables[0].Rows[0]["PriceListID"].ToString();
                        txtDescription.Text = dsPriceList.Tables[0].Rows[0]["PriceListDescription"].ToString();
                        ddlApplicability.SelectedValue = dsPriceList.Tables[0].Rows[0]["Applicability"].ToString();
                        // Merge copies matching columns only: Applicability, which
                        // dtPriceListDetails lacks, is ignored, and the local ID column is filled
                        // by its auto-increment counter.
                        dtPriceListDetails.Merge(dsPriceList.Tables[0], true, System.Data.MissingSchemaAction.Ignore);
                        Session["dtPriceListDetails"] = dtPriceListDetails;
                        // Snapshot of the lines as stored, kept apart from the working table so
                        // later edits and deletes can be compared with the stored values.
                        Session["dtPriceListDetailsOriginal"] = dtPriceListDetails.Copy();
                        // Header audit text such as "PriceListDescription:Rates,Applicability:X.";
                        // btnSave_Click builds the same format from the posted values and logs a
                        // header change only when the two differ. ViewState carries it across
                        // postbacks.
                        oldValue = "PriceListDescription:" + dsPriceList.Tables[0].Rows[0]["PriceListDescription"].ToString() + ",Applicability:" + dsPriceList.Tables[0].Rows[0]["Applicability"].ToString() + ".";
                        this.ViewState["PriceListMasterOldValue"] = oldValue;
                        BindGrid();

                        // The update-transactions button is shown only when AreaPriceList has at
                        // least one row for this price list.
                        query = "select count(*) from AreaPriceList where PriceListID = ?";
                        if (conn.State == ConnectionState.Closed)
                            conn.Open();
                        cmd = new OdbcCommand(query, conn);
                        cmd.Parameters.Add(new OdbcParameter("PriceListID", OdbcType.VarChar)).Value = PriceListID;
                        remarksCount = Convert.ToInt32(cmd.ExecuteScalar());
                        if (remarksCount > 0)
                        {
                            btnUpdateTransaction.Visible = true;
                        }

                    }
                    else
                    {
                        // No rows found, so insert mode. This also happens for a stored header
                        // that has no detail lines, because the load query joins through
                        // PriceListDetails.
                        Session["insertFlag"] = true;
                        Session["dtPriceListDetails"] = dtPriceListDetails;
                        txtDescription.Text = "";
                        btnUpdateTransaction.Visible = false;
                    }
                }

            }
            catch (OdbcException odbcExp)
            {
                // Only ODBC errors are caught here; other exception types propagate out of
                // Page_Load.
                exp.WriteToLog("PriceListDetails.aspx.cs:In Page_Load() Function", odbcExp.ToString());
                lblErrorMsg.Text = "Error While Loading Data.";
            }
        }

        /// <summary>
        /// Adds a line to, or updates a line in, the Session working table after validation;
        /// nothing is written to the database until btnSave_Click. The button text ("Add" or
        /// "Update") selects the mode: the grid's Update command switches it to Update and
        /// ClearData switches it back.
        /// </summary>
        protected void btSaveDetails_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            lblErrorMsg.Text = string.Empty;
            // Set when an extra rate box fails validation; it stops the row change, the audit row
            // and the clearing of the inputs.
            bool eventflag = false;
            double dRateValue;
            try
            {
                dtPriceListDetails = (DataTable)Session["dtPriceListDetails"];
                dtPriceListDetailsChanges = (DataTable)Session["dtPriceListDetailsChanges"];
                dtPriceListDetailsOriginal = (DataTable)Session["dtPriceListDetailsOriginal"];
                DataRow[] result;
                // Duplicate check by item. In Update mode the line being edited (local ID in
                // txtPriceListDetailsID) is excluded, so saving row 4 unchanged does not count row
                // 4 as a duplicate of itself.
                if (btSaveDetails.Text == "Update")
                    result = dtPriceListDetails.Select("ItemID='" + hdfItemid.Value + "' AND ID <> '" + txtPriceListDetailsID.Text + "'");
                else
                    result = dtPriceListDetails.Select("ItemID='" + hdfItemid.Value + "' ");
                // The checks run in this order and the first failing one wins: description, item
                // and rate, rate text present, rate numeric and positive, rate length, duplicate
                // item.
                if (txtDescription.Text.Trim() == string.Empty)
                {
                    lblErrorMsg.Text = "Please Enter Description.";
                    BindGrid();
                }
                else if (hdfItemid.Value == string.Empty || (txtRatePerUnit.Text == string.Empty && string.IsNullOrEmpty(strPriceListRateName)))
                {
                    lblErrorMsg.Text = "Please " + TextBoxWatermarkExtender1.WatermarkText + " and Rate Per Unit.";
                    BindGrid();
                }
                else if (txtRatePerUnit.Text == string.Empty )
                {
                    lblErrorMsg.Text = "Please " + TextBoxWatermarkExtender1.WatermarkText + " and Rate Per Unit.";
                }
                else if (!String.IsNullOrEmpty(txtRatePerUnit.Text) && (!double.TryParse(txtRatePerUnit.Text, out dRateValue) || dRateValue <= 0 && string.IsNullOrEmpty(strPriceListRateName)))
                {
                    lblErrorMsg.Text = "Rate Per Unit Must be greater than zero ";
                    BindGrid();
                }
                else if (!String.IsNullOrEmpty(txtRatePerUnit.Text) && txtRatePerUnit.Text.Length >= 10)
                {
                    lblErrorMsg.Text = "Rate Per Unit Must be greater than zero and Minimum 10 numbers allowed";
                    BindGrid();
                    txtRatePerUnit.Focus();
                }
                
                else if (result.Length > 0)
                {
                    lblErrorMsg.Text = txtItemCode.Text + " Already Exists in below list.";
                    BindGrid();
                }
                else
                {
                    DataRow NewRow ;
                    if (btSaveDetails.Text == "Add")
                    {
                        // NewRow takes the next local ID from the auto-increment column.
                        // PriceListID 0 is a placeholder; btnSave_Click writes the real header id
                        // instead.
                        NewRow = dtPriceListDetails.NewRow();

                        NewRow["PriceListID"] = 0;
                        NewRow["PriceListDescription"] = txtDescription.Text;
                        NewRow["ItemID"] = hdfItemid.Value;
                        NewRow["ItemName"] = txtItemCode.Text;
                        NewRow["RatePerUnit"] = Convert.ToDecimal(txtRatePerUnit.Text);

                        // Each extra rate box is validated by IsFormValidator. An empty box stores
                        // 0; an invalid one gets focus, stops the loop and sets eventflag, so the
                        // row is not added and the typed values stay for correction.
                        if (!String.IsNullOrEmpty(strPriceListRateName))
                        {
                            arrPriceListRate = strPriceListRateName.Split(',');
                            for (int i = 0; i < arrPriceListRate.Length; i++)
                            {

                                var tex = (TextBox)PanelRate.FindControl("txt_" + arrPriceListRate[i]);
                                string str = tex.Text;
                               if (IsFormValidator(str, arrPriceListRate[i]))
                                {
                                    if (!String.IsNullOrEmpty(str))
                                    {
                                        NewRow[arrPriceListRate[i]] = Convert.ToDouble(str);
                                    }
                                    else
                                    {
                                        NewRow[arrPriceListRate[i]] = 0;
                                    }
                                }
                                else
                                {
                                    tex.Focus();
                                    eventflag = true;
                                    break;
                                }

                            }
                        }
                        if (!eventflag)
                        { 
                        dtPriceListDetails.Rows.Add(NewRow);

                        // The audit text holds only the base fields; extra rate values are not
                        // part of it.
                        dtPriceListDetailsChanges.Rows.Add(0, "", "PriceListDescription:" + txtDescription.Text + ",ItemID:" + hdfItemid.Value + ",ItemName:" + txtItemCode.Text + ",Rate Per Unit:" + txtRatePerUnit.Text + "."
                            , "Add");
                        }
                    }

                    else if (btSaveDetails.Text == "Update")
                    {

                        // Finds the edited line by local ID in both the working table and the
                        // snapshot. The snapshot is null in insert mode, and lines added during
                        // this session have no match in it, so their old value is empty.
                        DataRow[] resultUpdate = dtPriceListDetails.Select("ID='" + txtPriceListDetailsID.Text + "'");
                        DataRow[] resultUpdateOriginal = dtPriceListDetailsOriginal == null ? null : dtPriceListDetailsOriginal.Select("ID='" + txtPriceListDetailsID.Text + "'");

                        if (resultUpdateOriginal != null && resultUpdateOriginal.Length > 0)
                        {

                            if (!String.IsNullOrEmpty(strPriceListRateName))
                            {

                                
                                // With extra rates configured, the old value lists each rate as
                                // name:value after the item name.
                                oldValue = "PriceListDescription:" + resultUpdateOriginal[0]["PriceListDescription"] + ",ItemID:" + resultUpdateOriginal[0]["ItemID"] + ",ItemName:" + resultUpdateOriginal[0]["ItemName"] ;
                                arrPriceListRate = strPriceListRateName.Split(',');
                                for (int i = 0; i < arrPriceListRate.Length; i++)
                                {
                                    oldValue = oldValue + "," + arrPriceListRate[i].ToString() + ":" + resultUpdateOriginal[0][arrPriceListRate[i].ToString()].ToString() + ""; 
                                }

                              
                            }
                            else
                            {
                                oldValue = "PriceListDescription:" + resultUpdateOriginal[0]["PriceListDescription"] + ",ItemID:" + resultUpdateOriginal[0]["ItemID"] + ",ItemName:" + resultUpdateOriginal[0]["ItemName"] + ",Rate Per Unit:" + resultUpdateOriginal[0]["RatePerUnit"]
                                 + ".";
                            }
                            
                        }
                        else
                        {
                            oldValue = "";
                        }

                        // Base fields are written to the row before the extra rate boxes are
                        // validated.
                        resultUpdate[0]["PriceListID"] = 0;                        
                        resultUpdate[0]["PriceListDescription"] = txtDescription.Text;
                        resultUpdate[0]["ItemID"] = hdfItemid.Value;
                        resultUpdate[0]["ItemName"] = txtItemCode.Text;
                        resultUpdate[0]["RatePerUnit"] = Convert.ToDecimal(txtRatePerUnit.Text);
                        if (!String.IsNullOrEmpty(strPriceListRateName))
                        {
                            arrPriceListRate = strPriceListRateName.Split(',');
                            for (int i = 0; i < arrPriceListRate.Length; i++)
                            {

                                TextBox txt = (TextBox)PanelRate.FindControl("txt_" + arrPriceListRate[i]);
                                string str = txt.Text;
                                if (IsFormValidator(str, arrPriceListRate[i]))
                                {
                                    if (!String.IsNullOrEmpty(str))
                                    {
                                        resultUpdate[0][arrPriceListRate[i]] = Convert.ToDouble(str);
                                    }
                                    else
                                    {
                                        resultUpdate[0][arrPriceListRate[i]] = 0;
                                    }
                                }
                                else
                                {
                                    txt.Focus();
                                    eventflag = true;
                                    break;
                                }


                            }
                        }
                        if (!eventflag)
                        { 
                        // Clears row states; the save reads every row of the table regardless of
                        // its state.
                        dtPriceListDetails.AcceptChanges();
                        newValue = "PriceListDescription:" + txtDescription.Text + ",ItemID:" + hdfItemid.Value+ ",ItemName:" + txtItemCode.Text + ",Rate Per Unit:" + txtRatePerUnit.Text + "." ;
                        // A change row is recorded only when the new text differs from the old
                        // one.
                        if (oldValue != newValue)
                        {
                            dtPriceListDetailsChanges.Rows.Add(0, oldValue, newValue, "Update");
                        }
                        }
                    }

                    Session["dtPriceListDetails"] = dtPriceListDetails;
                    Session["dtPriceListDetailsChanges"] = dtPriceListDetailsChanges;

                    // Inputs are cleared only after a successful add or update; on a failed extra
                    // rate the typed values remain.
                    if (!eventflag)
                    {
                        hdnFiles.Value = "";
                        ClearData();
                    }
                    BindGrid();
                }

            }
            catch (OdbcException odbcExp)
            {
                exp.WriteToLog("PriceListDetails.aspx.cs:In btSaveDetails_Click() Function", odbcExp.ToString());
                lblErrorMsg.Text = "Error While Adding/Updating Price List details.";

            }
        }
        /// <summary>
        /// Validates one extra rate text and writes any error to lblErrorMsg itself. An empty
        /// string passes, and the callers then store 0. The pattern needs leading digits and allows
        /// a dot with up to two decimals, so "12" and "12.50" pass while "12.345", "-1" and ".5"
        /// fail; texts of 18 or more characters fail. The argument must not be null because its
        /// Length is read.
        /// </summary>
        protected bool IsFormValidator(string strcontrolvalue, string fieldname)
        {
            bool isValid = false;
            Regex regex = new Regex("^[0-9]+(\\.[0-9]{0,2})*$");         
            if (!String.IsNullOrEmpty(strcontrolvalue) && !regex.IsMatch(strcontrolvalue))
            {
                this.lblErrorMsg.Text = "Please Enter only numeric values in " + fieldname + " field";
                          
            }
            else if (strcontrolvalue.Length >= 18)
            {
                this.lblErrorMsg.Text = "Does Not Allow more than 18 numbers  in " + fieldname + " field";               
            }
            else
            {
                isValid = true;
            }
             return isValid;
        }
        /// <summary>
        /// Abandons the line being edited: resets the entry fields to Add mode and redraws the
        /// grid; the Session tables stay as they are.
        /// </summary>
        protected void btnCancelDetails_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            ClearData();
            BindGrid();
        }

        /// <summary>
        /// Handles the grid's Delete and Update buttons. Cell positions follow the grid layout:
        /// cell 1 holds the local ID, 3 the ItemID, 4 the item name and 5 RatePerUnit.
        /// </summary>
        protected void dgPriceListDetails_ItemCommand(object source, DataGridCommandEventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            dtPriceListDetails = (DataTable)Session["dtPriceListDetails"];
            insertFlag = Convert.ToBoolean(Session["insertFlag"]);
            // Pager clicks carry no data row; paging is handled by
            // dgPriceListDetails_PageIndexChanged.
            if (e.Item.ItemType == ListItemType.Pager)
            {
                return;
            }

            // The row is found by the local ID from cell 1 and used by both commands.
            DataRow[] result = dtPriceListDetails.Select("ID='" + e.Item.Cells[1].Text + "'");

            if (e.CommandName == "Delete")
            {
                dtPriceListDetails = (DataTable)Session["dtPriceListDetails"];
                dtPriceListDetailsOriginal = (DataTable)Session["dtPriceListDetailsOriginal"];
                dtPriceListDetailsDelete = (DataTable)Session["dtPriceListDetailsDelete"];

                dtPriceListDetailsChanges = (DataTable)Session["dtPriceListDetailsChanges"];

                // In edit mode a deleted line that was present at load time is copied to the
                // delete table, for the procedure run after save, and to the change log. Lines
                // added during this session are just removed.
                if (!insertFlag)
                {
                    DataRow[] resultOriginal = dtPriceListDetailsOriginal.Select("ID='" + e.Item.Cells[1].Text + "'");
                    if (resultOriginal != null && resultOriginal.Length > 0)
                    {
                       
                            if (!String.IsNullOrEmpty(strPriceListRateName))
                            {
                                oldValue = "PriceListDescription:" + resultOriginal[0]["PriceListDescription"] + ",ItemID:" + resultOriginal[0]["ItemID"] + ",ItemName:" + resultOriginal[0]["ItemName"]
                                    + ",Rate Per Unit:" + resultOriginal[0]["RatePerUnit"];
                                arrPriceListRate = strPriceListRateName.Split(',');
                                for (int i = 0; i < arrPriceListRate.Length; i++)
                                {
                                    oldValue = oldValue + "," + arrPriceListRate[i].ToString() + ":" + resultOriginal[0][arrPriceListRate[i].ToString()].ToString() + "";
                                }
                                // The delete row takes the stored PriceListID and only the base
                                // columns, even when extra rates exist.
                                dtPriceListDetailsDelete.Rows.Add(Convert.ToInt32(resultOriginal[0]["PriceListID"].ToString()), resultOriginal[0]["PriceListDescription"],
                                  resultOriginal[0]["ItemID"], resultOriginal[0]["ItemName"],
                                  Convert.ToDecimal(resultOriginal[0]["RatePerUnit"]));
                                dtPriceListDetailsChanges.Rows.Add(0, oldValue, "", "Delete");
                            }
                            else
                            {
                                oldValue = "PriceListDescription:" + resultOriginal[0]["PriceListDescription"] + ",ItemID:" + resultOriginal[0]["ItemID"] + ",ItemName:" + resultOriginal[0]["ItemName"] + ",Rate Per Unit:" + resultOriginal[0]["RatePerUnit"]
                                 + ".";
                                dtPriceListDetailsDelete.Rows.Add(Convert.ToInt32(resultOriginal[0]["PriceListID"].ToString()), resultOriginal[0]["PriceListDescription"],
                                  resultOriginal[0]["ItemID"], resultOriginal[0]["ItemName"],
                                  Convert.ToDecimal(resultOriginal[0]["RatePerUnit"]));
                                dtPriceListDetailsChanges.Rows.Add(0, oldValue, "", "Delete");
                            }
                        }    
                }
                dtPriceListDetails.Rows.Remove(result[0]);

                dtPriceListDetails.AcceptChanges();
                Session["dtPriceListDetails"] = dtPriceListDetails;
                Session["dtPriceListDetailsDelete"] = dtPriceListDetailsDelete;

                Session["dtPriceListDetailsChanges"] = dtPriceListDetailsChanges;
                BindGrid();

            }
            else if (e.CommandName == "Update")
            {
                // Loads the row into the entry fields and switches to Update mode;
                // btSaveDetails_Click then uses txtPriceListDetailsID to find the row again.
                btSaveDetails.Text = "Update";
                txtPriceListDetailsID.Text = e.Item.Cells[1].Text;
                hdfItemid.Value = e.Item.Cells[3].Text;
                txtItemCode.Text = e.Item.Cells[4].Text;
                txtRatePerUnit.Text = e.Item.Cells[5].Text;
                

                if (!String.IsNullOrEmpty(strPriceListRateName))
                {
                    arrPriceListRate = strPriceListRateName.Split(',');
                    for (int i = 0; i < arrPriceListRate.Length; i++)
                    {
                        // Extra rate values come from the table row rather than the grid cells;
                        // the inner loop body runs once, for the first match.
                        var tex = (TextBox)PanelRate.FindControl("txt_" + arrPriceListRate[i]);
                        foreach (DataRow row in result)
                        {
                            string str = row[arrPriceListRate[i].ToString()].ToString();
                            tex.Text = str.ToString();
                            break;
                        }
                    }
                }
                BindGrid();
            }

        }


        /// <summary>
        /// Only the page index changes; BindGrid rebinds the Session table to show that page.
        /// </summary>
        protected void dgPriceListDetails_PageIndexChanged(object source, DataGridPageChangedEventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            dgPriceListDetails.CurrentPageIndex = e.NewPageIndex;
            BindGrid();
        }

        /// <summary>
        /// Writes the header and all lines to the database. Insert mode adds a new header and its
        /// lines; edit mode updates the header, deletes every stored line and re-inserts the
        /// working table, so the Session table becomes the full new content. Each path runs the
        /// header and line writes in one transaction; line audit entries and the procedure calls
        /// run after the commit, while in edit mode the header audit and new file saving run before
        /// it.
        /// </summary>
        protected void btnSave_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            // Insert or edit mode, as decided by Page_Load on first load and kept in Session.
            insertFlag = Convert.ToBoolean(Session["insertFlag"]);

            // The rate names are read again and copied to arrInserCol, which fixes the extra
            // columns of each INSERT below.
            query = "select name from settings where id='PriceListRate'";
            if (conn.State == ConnectionState.Closed)
                conn.Open();
            cmd = new OdbcCommand(query, conn);
            cmd.CommandTimeout = 0;
            strPriceListRateName = (string)cmd.ExecuteScalar();
            conn.Close();
            if (!String.IsNullOrEmpty(strPriceListRateName))
                arrInserCol = strPriceListRateName.Split(',');
            else
                arrInserCol = new string[0];
            lblErrorMsg.Text = string.Empty;
            string result = string.Empty;
            OdbcTransaction myTrans = null;
            cmd = new OdbcCommand();

            if (conn.State == ConnectionState.Closed)
                conn.Open();
            // Duplicate description check. When editing, the list's own row is excluded by the Id
            // <> ? clause, so keeping the same description is allowed; the Id parameter is added
            // only in that case so the ? count matches.
            query = "select count(*) from PriceListMaster where PriceListDescription = ?";
            if (PriceListID != "")
            {
                query += " and Id <> ?";
            }
            cmd = new OdbcCommand(query, conn);
            cmd.Parameters.Add(new OdbcParameter("PriceListDescription", OdbcType.VarChar)).Value = txtDescription.Text;
            if (!String.IsNullOrEmpty(PriceListID))
            {
                cmd.Parameters.Add(new OdbcParameter("PriceListID", OdbcType.Int)).Value = PriceListID;
            }
            cmd.CommandTimeout = 0;
            object ID = cmd.ExecuteScalar();

            if (ID != null && ID != DBNull.Value)
            {
                result = ID.ToString();
            }
            
            // These checks run after the count query; a blank description or a count above zero
            // ends the save with only a message.
            if (txtDescription.Text.Trim() == string.Empty)
            {
                lblErrorMsg.Text = "Please Enter Description.";
                return;
            }
            else if (result != "" && Convert.ToInt32(result) > 0)
            {
                lblErrorMsg.Text = "Description Already Exists.";
                return;
            }

            if (insertFlag)
            {
                try
                {                  
                    dtPriceListDetails = (DataTable)Session["dtPriceListDetails"];
                    
                    dtPriceListDetailsChanges = (DataTable)Session["dtPriceListDetailsChanges"];



                    //MaxId
                    query = "select MAX(ID) from PriceListMaster";
                    // The header Id and Sequence are the values GetIntID returns for these MAX
                    // queries; both are read outside the transaction below.
                    MaxId = genObj.GetIntID(ConfigurationManager.AppSettings["ConnectionString"], query, false);

                    //MaxSequence
                    query = "select MAX(Sequence) ID from PriceListMaster";
                    MaxSequence = genObj.GetIntID(ConfigurationManager.AppSettings["ConnectionString"], query, false);

                    if (conn.State == ConnectionState.Closed)
                        conn.Open();
                    
                    cmd.Connection = conn;
                    // Header and line inserts share this transaction; an OdbcException rolls all
                    // of them back in the catch.
                    myTrans = conn.BeginTransaction();

                    query = "INSERT INTO PriceListMaster (Id, PriceListDescription, Applicability, Sequence, Remarks)" +
                            "VALUES (?, ?, ?, ?, ?)";
                    cmd.Transaction = myTrans;
                    cmd.CommandText = query;
                    cmd.CommandTimeout = 0;
                    cmd.Parameters.Clear();
                    // ODBC parameters are positional: the order of the Add calls must match the
                    // order of the ? marks in the statement.
                    cmd.Parameters.Add(new OdbcParameter("Id", OdbcType.Int)).Value = MaxId;
                    cmd.Parameters.Add(new OdbcParameter("PriceListDescription", OdbcType.VarChar)).Value = txtDescription.Text.Trim();
                    cmd.Parameters.Add(new OdbcParameter("Applicability", OdbcType.VarChar)).Value = ddlApplicability.SelectedValue;
                    
                    cmd.Parameters.Add(new OdbcParameter("Sequence", OdbcType.Int)).Value = MaxSequence;
                    cmd.Parameters.Add(new OdbcParameter("Remarks", OdbcType.VarChar)).Value = txtRemarks.Text.Trim();
                    cmd.ExecuteNonQuery();

                    // The header audit entry is written with the connection string, not the open
                    // transaction, and includes the pending file names from hdnFiles.
                    areaObj.AddToAuditLog(ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Price List Master Insert - PriceListId:" + MaxId + ",PriceListDescription : " + txtDescription.Text.Trim() + ",Applicability: " + ddlApplicability.SelectedValue + ",Sequence : " + MaxSequence+" ,SupportingDocument :"+hdnFiles.Value,
                    DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));


                    for (int i = 0; i < dtPriceListDetails.Rows.Count; i++)
                    {
                        // The statement is built per row; with extra rates A and B it reads INSERT
                        // INTO PriceListDetails (PriceListID, ItemID, RatePerUnit, A, B) VALUES
                        // (?, ?, ?, ?, ?).
                        StringBuilder str = new StringBuilder("INSERT INTO PriceListDetails (PriceListID, ItemID, RatePerUnit");
                        StringBuilder valuesClause = new StringBuilder(" VALUES (?, ?, ?");
                        if (arrInserCol.Length > 0)
                        {
                            foreach (string Name in arrInserCol)
                            {
                                
                                str.Append(", ").Append(Name);
                                valuesClause.Append(", ?");
                            }
                        }

                        str.Append(")");
                        valuesClause.Append(")");
                        
                        query = str.ToString() + valuesClause.ToString();
                        // Each row command is disposed after it runs and must be enlisted in
                        // myTrans, because an ODBC command on a connection with an open
                        // transaction must carry that transaction.
                        using (cmd = new OdbcCommand(query, conn))
                        {
                            
                            cmd.Parameters.Add(new OdbcParameter("PriceListID", OdbcType.Int)).Value = MaxId;
                            cmd.Parameters.Add(new OdbcParameter("ItemID", OdbcType.VarChar)).Value = dtPriceListDetails.Rows[i]["ItemID"].ToString();
                            cmd.Parameters.Add(new OdbcParameter("RatePerUnit", OdbcType.Numeric)).Value = Convert.ToDecimal(dtPriceListDetails.Rows[i]["RatePerUnit"]);


                            foreach (string Name in arrInserCol)
                            {
                                // Extra rate values are sent as VarChar text, and an empty cell as
                                // DBNull.
                                string colName = dtPriceListDetails.Rows[i][Name].ToString();
                                OdbcParameter par1 = new OdbcParameter(Name, OdbcType.VarChar);
                                if (String.IsNullOrEmpty(colName))
                                    par1.Value = DBNull.Value;
                                else
                                    par1.Value = colName;
                                cmd.Parameters.Add(par1);

                            }
                            cmd.Transaction = myTrans;
                            cmd.CommandTimeout = 0;
                            cmd.ExecuteNonQuery();
                        }
                    }

                    myTrans.Commit();
                    conn.Close();

                    // Line audit entries are written only after the commit succeeded, one entry
                    // per recorded change.
                    for (int i = 0; i < dtPriceListDetailsChanges.Rows.Count; i++)
                    {
                        newValue = dtPriceListDetailsChanges.Rows[i]["Action"].ToString() + ",New value:" + dtPriceListDetailsChanges.Rows[i]["NewValue"].ToString();
                        areaObj.AddToAuditLog(ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Price List Details Insert For PriceListId : " + MaxId + " - " + newValue,
                        DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                    }
                }
                catch (OdbcException Exp)
                {
                    // myTrans is still null when the failure happens before BeginTransaction, so
                    // there is nothing to roll back then.
                    if (myTrans != null)
                        myTrans.Rollback();
                    exp.WriteToLog("PriceListDetails.aspx.cs:In btnSave_Click() Function:Insert ", Exp.ToString());
                    lblErrorMsg.Text = "Error While Inserting Data.";
                }
                finally
                {
                    // finally also runs after the catch; checking for error text limits file
                    // saving, the opener refresh and the window close to saves that set no
                    // message. SaveFilesToFolder relies on MaxId set above, because PriceListID is
                    // empty in insert mode.
                    if (lblErrorMsg.Text == "")
                    {
                        if (hdnFiles.Value != "")
                        {
                            SaveFilesToFolder();
                            hdnFiles.Value = "";
                        }

                        // Clicks the opener's btSearch so its list reloads, then closes this popup
                        // window.
                        Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('btSearch').click(); }</script>");
                        Response.Write("<script language='javascript' type='text/javascript'> { self.window.close(); }</script>");
                    }
                }
            }
            else
            {

                try
                {
                    dtPriceListDetailsDelete = (DataTable)Session["dtPriceListDetailsDelete"];

                    dtPriceListDetails = (DataTable)Session["dtPriceListDetails"];
                    dtPriceListDetailsChanges = (DataTable)Session["dtPriceListDetailsChanges"];
                    // Builds the new SupportingDocuments value, newly attached names first. It
                    // reads the header through conn with its own command, so it has to run before
                    // the transaction begins.
                    string savedfile = getfiles();

                    // The header id comes from Session, set by Page_Load on first load.
                    MaxId = Convert.ToInt32(Session["MaxId"]);

                    if (conn.State == ConnectionState.Closed)
                        conn.Open();
                    
                    cmd.Connection = conn;
                    myTrans = conn.BeginTransaction();


                    // Remarks takes remarkField, which for an existing list holds the stored value
                    // reloaded by GetRemarkField in Page_Load.
                    query = "UPDATE PriceListMaster SET PriceListDescription = ?, Applicability = ?, SupportingDocuments = ?, Remarks = ? WHERE ID = ?";

                    cmd.Transaction = myTrans;
                    cmd.CommandText = query;
            cmd.CommandTimeout = 0;
                    cmd.Parameters.Clear();
                    cmd.Parameters.Add(new OdbcParameter("PriceListDescription", OdbcType.VarChar)).Value = txtDescription.Text;
                    cmd.Parameters.Add(new OdbcParameter("Applicability", OdbcType.VarChar)).Value = ddlApplicability.SelectedValue;
                    cmd.Parameters.Add(new OdbcParameter("SupportingDocuments", OdbcType.VarChar)).Value = savedfile;
                    cmd.Parameters.Add(new OdbcParameter("Remarks", OdbcType.VarChar)).Value = remarkField;
                    cmd.Parameters.Add(new OdbcParameter("ID", OdbcType.Int)).Value = MaxId;

                    cmd.ExecuteNonQuery();

                    newValue = "PriceListDescription:" + txtDescription.Text + ",Applicability:" + ddlApplicability.SelectedValue  + ".";
                    oldValue = (string)this.ViewState["PriceListMasterOldValue"];

                    // Files are saved to disk here, before the lines are rewritten and committed,
                    // so they stay on disk even when the transaction is rolled back.
                    if (hdnFiles.Value != "")
                    {
                        SaveFilesToFolder();
                        hdnFiles.Value = "";
                    }

                    // A header audit entry is written only when the description or applicability
                    // changed, compared with the ViewState text from first load.
                    if (newValue != oldValue)
                    {
                        newValue = "Old value:" + oldValue + ",New value:" + newValue;
                        areaObj.AddToAuditLog(ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Price List Details Update For PriceListId : " + MaxId + " - " + newValue,
                       DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                    }

                    
                
                    // All stored lines of this list are deleted and the working table re-inserted,
                    // so every add, edit and delete made in Session takes effect in one step
                    // inside the transaction.
                    query = "delete PriceListDetails where PriceListID = ?";
                    cmd = new OdbcCommand(query, conn);
                    cmd.Parameters.Add(new OdbcParameter("PriceListID", OdbcType.Int)).Value = MaxId;
                    cmd.Transaction = myTrans;
                    cmd.CommandTimeout = 0;
                    cmd.ExecuteNonQuery();


                    for (int i = 0; i < dtPriceListDetails.Rows.Count; i++)
                    {
                        StringBuilder str = new StringBuilder("INSERT INTO PriceListDetails (PriceListID, ItemID, RatePerUnit");
                        StringBuilder valuesClause = new StringBuilder(" VALUES (?, ?, ?");
                        if (arrInserCol.Length > 0)
                        {
                            foreach (string Name in arrInserCol)
                            {
                                
                                str.Append(", ").Append(Name);
                                valuesClause.Append(", ?");
                            }
                        }

                        str.Append(")");
                        valuesClause.Append(")");
            

                        query = str.ToString() + valuesClause.ToString();
                        using (cmd = new OdbcCommand(query, conn))
                        {
                           
                          
                            cmd.Parameters.Add(new OdbcParameter("PriceListID", OdbcType.Int)).Value = MaxId;
                            cmd.Parameters.Add(new OdbcParameter("ItemID", OdbcType.VarChar)).Value = dtPriceListDetails.Rows[i]["ItemID"].ToString();
                            cmd.Parameters.Add(new OdbcParameter("RatePerUnit", OdbcType.Numeric)).Value = Convert.ToDecimal(dtPriceListDetails.Rows[i]["RatePerUnit"]);


                            foreach (string Name in arrInserCol)
                            {
                                string colName = dtPriceListDetails.Rows[i][Name].ToString();
                                OdbcParameter par1 = new OdbcParameter(Name, OdbcType.VarChar);
                                if(String.IsNullOrEmpty(colName))
                                    par1.Value = DBNull.Value;
                                else
                                    par1.Value = colName;
                                cmd.Parameters.Add(par1);
                                                         
                            }

                            cmd.Transaction = myTrans;
                            cmd.CommandTimeout = 0;
                            cmd.ExecuteNonQuery();
                        }
                    }

                    myTrans.Commit();
                    conn.Close();
                    // One audit entry per recorded change, now with both old and new values.
                    for (int i = 0; i < dtPriceListDetailsChanges.Rows.Count; i++)
                    {
                        newValue = dtPriceListDetailsChanges.Rows[i]["Action"].ToString() + ",Old value:" + dtPriceListDetailsChanges.Rows[i]["OldValue"].ToString() + ",New value:" + dtPriceListDetailsChanges.Rows[i]["NewValue"].ToString();
                        areaObj.AddToAuditLog(ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Price List Details Update For PriceListId : " + MaxId + " - " + newValue,
                        DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                    }


                    // For each stored line deleted during this edit, the procedure runs with the
                    // fixed arguments '2' and '0' and the ItemID. A first result cell of "0"
                    // counts as failure: the first failure sets the error text and later ones
                    // append their item name, e.g. "... Name X ,Y ".
                    if (dtPriceListDetailsDelete.Rows.Count > 0)
                    {
                        lblMessage.Text = string.Empty;
                        for (int i = 0; i < dtPriceListDetailsDelete.Rows.Count; i++)
                        {
                            DataSet dst = new DataSet();
                            query =
                            "exec prUpdateTransactionTableForPriceList '2', '0', ?";
                            // conn was closed after the commit; the adapter's Fill opens it for
                            // each call and closes it again.
                            cmd = new OdbcCommand(query, conn);
                            cmd.Parameters.Add(new OdbcParameter("ItemID", OdbcType.VarChar)).Value = dtPriceListDetailsDelete.Rows[i]["ItemID"].ToString();
                            OdbcDataAdapter da = new OdbcDataAdapter(cmd);
                            da.SelectCommand.CommandTimeout = 0;
                            da.Fill(dst);
                            if (dst != null && dst.Tables[0].Rows[0][0].ToString() == "0")
                            {
                                exp.WriteToLog("PriceListDetails.aspx.cs:In btnSave_Click Function:Update ", "Error in procedure prUpdateTransactionTableForPriceList while price list Update for deleted item " + dtPriceListDetailsDelete.Rows[i]["ItemName"].ToString() + ",transaction aborted.Query :" + query + ".Please check ERRORLOG table for more details.");
                                ItemRCMName = genObj.getLabelName("ITEM");
                                if (lblErrorMsg.Text == string.Empty)
                                    lblErrorMsg.Text = "Error While Updating Transaction table for " + ItemRCMName.Substring(0, ItemRCMName.Length - 2) + " Name " + dtPriceListDetailsDelete.Rows[i]["ItemName"].ToString() + " ";
                                else
                                    lblErrorMsg.Text += "," + dtPriceListDetailsDelete.Rows[i]["ItemName"].ToString() + " ";
                            }
                            else
                            {
                                lblMessage.Text = "Transaction tables updated successfully.";
                            }

                        }
                        


                    }
                }
                catch (OdbcException Exp)
                {
                    if (myTrans != null)
                        myTrans.Rollback();
                    exp.WriteToLog("PriceListDetails.aspx.cs:In btnSave_Click() Function:Update ", Exp.ToString());
                    lblErrorMsg.Text = "Error While Updating Data.";
                }
                finally
                {
                    // Files marked for removal are retired only when the save left no error text,
                    // so a failed procedure call above keeps the window open and the files in
                    // place.
                    if (lblErrorMsg.Text == "")
                    {
                        Delete();
                        Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('btSearch').click(); }</script>");
                        Response.Write("<script language='javascript' type='text/javascript'> { self.window.close(); }</script>");
                    }
                }
            }
        }

        /// <summary>
        /// Closes the popup without saving; Session tables and marked files are left as they are.
        /// </summary>
        protected void btnCancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Binds the Session working table to the grid and enables Save. A BoundColumn is appended
        /// to the grid's column collection for each extra rate name every time this runs.
        /// </summary>
        private void BindGrid()
        {

            dtPriceListDetails = (DataTable)Session["dtPriceListDetails"];
            if (!String.IsNullOrEmpty(strPriceListRateName))
            {
                arrPriceListRate = strPriceListRateName.Split(',');
                for (int i = 0; i < arrPriceListRate.Length; i++)
                {
                    BoundColumn bc = new BoundColumn();
                    bc.HeaderText = arrPriceListRate[i];
                    bc.DataField = arrPriceListRate[i];
                    dgPriceListDetails.Columns.Add(bc);
                }
            }
            dgPriceListDetails.DataSource = dtPriceListDetails;
            dgPriceListDetails.DataBind();

            btnSave.Enabled = true;
        }
        /// <summary>
        /// Returns the entry area to Add mode and empties every input, including each extra rate
        /// box. Relies on Page_Load having built those boxes in this request, since each is found
        /// with FindControl.
        /// </summary>
        private void ClearData()
        {
            btSaveDetails.Text = "Add";
            txtPriceListDetailsID.Text = string.Empty;
            hdfItemid.Value = string.Empty;
            txtItemCode.Text = string.Empty;
            txtRatePerUnit.Text = string.Empty;
            lblErrorMsg.Text = string.Empty;
            if (!String.IsNullOrEmpty(strPriceListRateName))
            {
                arrPriceListRate = strPriceListRateName.Split(',');
                for (int i = 0; i < arrPriceListRate.Length; i++)
                {
                    var tex = (TextBox)PanelRate.FindControl("txt_" + arrPriceListRate[i]);
                    tex.Text = string.Empty;
                }
            }
        }

        /// <summary>
        /// Writes a script that closes the browser window; Response.Write output goes ahead of the
        /// rendered page markup.
        /// </summary>
        private void Close()
        {
            string script = "<SCRIPT language=javascript>window.close();</SCRIPT>";
            Response.Write(script);
        }

        /// <summary>
        /// Runs prUpdateTransactionTableForPriceList for the whole list with flag 1, this
        /// PriceListID and an empty ItemID. A first result cell of "0" counts as failure: it is
        /// logged, an error is shown and no audit entry is written; otherwise a success message and
        /// an audit entry follow.
        /// </summary>
        protected void btnUpdateTransaction_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            lblMessage.Text = string.Empty;
            DataSet ds = new DataSet();
            if (conn.State != ConnectionState.Open)
                conn.Open();
            query = "exec prUpdateTransactionTableForPriceList ?, ?, ?";
            cmd.Parameters.Clear();
            cmd = new OdbcCommand(query, conn);
            cmd.CommandTimeout = 0;
            cmd.Parameters.Add(new OdbcParameter("IsItemLinking", OdbcType.SmallInt)).Value = 1;
            cmd.Parameters.Add(new OdbcParameter("PriceListId", OdbcType.Int)).Value = PriceListID;
            cmd.Parameters.Add(new OdbcParameter("ItemId", OdbcType.VarChar)).Value = string.Empty;
            OdbcDataAdapter da = new OdbcDataAdapter(cmd);
            da.Fill(ds);
            if (ds != null && ds.Tables[0].Rows[0][0].ToString() == "0")
            {
                exp.WriteToLog("PriceListDetails.aspx.cs:In btnUpdateTransaction_Click Function:Update ", "Error in procedure prUpdateTransactionTableForPriceList while price list Update,transaction aborted.Query :" + query + ".Please check ERRORLOG table for more details.");
                lblErrorMsg.Text = "Error While Updating Transaction table.";
                return;
            }
            else
            {
                lblMessage.Text = "Transaction tables updated successfully.";
            }
            areaObj.AddToAuditLog(ConfigurationManager.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Price List Details - Updated transaction table for PriceListID : " + Request.QueryString["ID"].ToString() + ".",
                     DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
        }

        /// <summary>
        /// Returns the comma list for SupportingDocuments: the names from hdnFiles first, then the
        /// stored value, which the split-and-join loop reproduces unchanged. Stored "a.pdf,b.pdf"
        /// with hdnFiles "c.pdf" gives "c.pdf,a.pdf,b.pdf"; an empty stored value with the same
        /// upload gives "c.pdf,". The header row must exist, since Rows[0] is read.
        /// </summary>
        protected string getfiles()
        {
            string combinedFiles = string.Empty;
            query = string.Empty;
            string existedFiles = string.Empty;
            Session["ErrorLocation"] = "PurchaseOrderSchemeDetails.aspx.cs, getFiles()";

            DataSet ds = new DataSet();
            Session["ErrorPosition"] = "Before executing query";
                        
            query = "SELECT SupportingDocuments FROM PriceListMaster WHERE Id = ?";
            cmd = new OdbcCommand(query, conn);
            cmd.Parameters.Clear();
            cmd.Parameters.Add(new OdbcParameter("Id", OdbcType.Int)).Value = PriceListID;
            OdbcDataAdapter da = new OdbcDataAdapter(cmd);
            da.Fill(ds);
            string savedfile = Convert.ToString(ds.Tables[0].Rows[0]["SupportingDocuments"]);


            string[] arr = savedfile.Split(',');
            for (int i = 0; i < arr.Count(); i++)
            {
                existedFiles = existedFiles + arr[i] + ",";
            }

            if (hdnFiles.Value != "")
            {
                combinedFiles = hdnFiles.Value + "," + existedFiles.Substring(0, existedFiles.Length - 1);
            }
            else
            {
                combinedFiles = existedFiles.Substring(0, existedFiles.Length - 1);
            }

            return combinedFiles;
        }

        

        protected void SaveFilesToFolder()
        {
            string allFiles = hdnFiles.Value;

            string importpath = GetImportPath();
            // The setting value is joined without adding a separator, so the stored path must end
            // with a backslash.
            importpath = importpath + "PriceListDocuments\\";

            bool exists = false;


            if (!Directory.Exists(importpath))
            {
                Directory.CreateDirectory(importpath);
            }

            // In insert mode the new header id from btnSave_Click names the files.
            if (PriceListID == "")
            {
                PriceListID = MaxId.ToString();
            }

            string[] ExistNewName = allFiles.Split(',');
            
            if (fileUpload.HasFiles || allFiles != "")
            {
                for (int i = 0; i < ExistNewName.Length; i++)
                {

                    // The prefix ties each file on disk to its price list; CreateControlsForFiles,
                    // Delete and the download handler rebuild the same name.
                    string filepath = PriceListID + "_" + Path.GetFileName(ExistNewName[i]);
                    string FileName = importpath + filepath;
                    string[] AfilePaths = Directory.GetFiles(importpath);
                    foreach (string currentFile in AfilePaths)
                    {
                        string file = Path.GetFileName(currentFile);
                        if (file == filepath)
                        {
                            File.Delete(currentFile);
                            exists = false;
                        }
                        else
                            exists = false;
                    }

                    if (!exists)
                    {
                        HttpPostedFile postedFile = null;
                        // The posted file is matched by file name only; if several match, the last
                        // one wins, and a listed name with no posted file is skipped.
                        for (int f = 0; f < Request.Files.Count; f++)
                            if (Path.GetFileName(Request.Files[f].FileName) == ExistNewName[i])
                                postedFile = Request.Files[f];
                        if (postedFile != null)
                            postedFile.SaveAs(FileName);
                    }
                    else
                    {
                        lblErrorMsg.Text = "Files Already Exist";
                    }
                }
            }
        }

        /// <summary>
        /// Stores remarkField as the Remarks of header PriceListID; any exception is logged and not
        /// passed on.
        /// </summary>
        protected void SaveUpdatedData()
        {
            try
            {
                if (conn.State == ConnectionState.Closed)
                    conn.Open();
                Session["ErrorLocation"] = "PriceListDetails.aspx.cs, SaveUpdatedData()";
                query = "UPDATE PriceListMaster SET [Remarks] = ? WHERE Id = ?";
                cmd.Parameters.Clear();
                cmd = new OdbcCommand(query, conn);
                cmd.Parameters.Add(new OdbcParameter("Remarks", OdbcType.VarChar)).Value = remarkField;
                cmd.Parameters.Add(new OdbcParameter("Id", OdbcType.Int)).Value = PriceListID;
                cmd.CommandText = query;
                cmd.CommandTimeout = 0;
                cmd.ExecuteNonQuery();
                Session["ErrorPosition"] = "Before executing query";
            }
            catch (Exception e1)
            {
                exp.WriteToLog("PriceListDetails.aspx.cs:SaveUpdatedData()", e1.ToString());
            }
        }

        /// <summary>
        /// Retires the files the user marked with the delete links. hdfExistedFiles holds names
        /// each followed by a comma, e.g. "a.pdf,b.pdf,", and its last comma is cut before
        /// splitting. For each name whose &lt;id&gt;_&lt;name&gt; file exists, the name is removed
        /// from SupportingDocuments and the file is renamed rather than erased.
        /// </summary>
        protected void Delete()
        {
            string savedfile = string.Empty;
            if (hdfExistedFiles.Value != "")
            {
                savedfile = hdfExistedFiles.Value.Substring(0, hdfExistedFiles.Value.Length - 1);
                string[] arr = savedfile.Split(',');
                for (int i = 0; i < arr.Length; i++)
                {

                    string importpath = GetImportPath();
                    string srcFilePath = importpath + "PriceListDocuments\\" + PriceListID + "_" + Path.GetFileName(arr[i]);
                    FileInfo FileToDeletefrom = new FileInfo(srcFilePath);
                    if (FileToDeletefrom.Exists)
                    {
                        string FileName = Path.GetFileName(arr[i]);
                        DeleteFile(FileName);


                        // The new name is <id>_deleted<ddMMyyyy><name> in the same folder; if that
                        // target already exists the file stays and a message is set.
                        string destinationPath = importpath + "PriceListDocuments\\" + PriceListID + "_deleted" + DateTime.Now.ToString("ddMMyyyy") + FileName;

                        if (!File.Exists(destinationPath))
                        {
                            FileToDeletefrom.MoveTo(destinationPath);
                        }
                        else
                        {
                            lblErrorMsg.Text = "File Already present";
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Removes one name from the header's SupportingDocuments. The final Substring drops the
        /// last character of the rebuilt list: "a.pdf,b.pdf," without "a.pdf" splits to [a.pdf,
        /// b.pdf, ""], rebuilds as "b.pdf," and is saved as "b.pdf".
        /// </summary>
        protected void DeleteFile(string FileName)
        {
            try
            {
                if (conn.State == ConnectionState.Closed)
                    conn.Open();
                string newresult = string.Empty;
                Session["ErrorLocation"] = "PriceListDetails.aspx.cs, DeleteFile()";
                DataSet ds = new DataSet();
                Session["ErrorPosition"] = "Before executing query";
                query = "SELECT SupportingDocuments FROM PriceListMaster WHERE Id = ?";
                cmd.Parameters.Clear();
                cmd = new OdbcCommand(query, conn);
                cmd.Parameters.Add(new OdbcParameter("Id", OdbcType.Int)).Value = PriceListID;
                OdbcDataAdapter da = new OdbcDataAdapter(cmd);
                da.SelectCommand = cmd;
                da.Fill(ds);
                string savedfile = Convert.ToString(ds.Tables[0].Rows[0]["SupportingDocuments"]);
                string[] arr = savedfile.Split(',');
                StringBuilder strBuider = new StringBuilder();
                for (int i = 0; i < arr.Length; i++)
                {
                    if (arr[i] != FileName)
                    {
                        strBuider.Append(arr[i]);
                        if (i < arr.Length - 1)
                            strBuider.Append(",");
                    }
                }
                newresult = strBuider.ToString();

                if (newresult != null)
                {

                    // An empty rebuilt list, e.g. removing the only name from "a.pdf", makes
                    // Substring throw; the catch logs it and nothing is saved.
                    newresult = newresult.Substring(0, newresult.Length - 1);
                    Session["ErrorPosition"] = "Before executing query";
                    query = "UPDATE PriceListMaster SET [SupportingDocuments] = ? WHERE Id = ?";
                    cmd = new OdbcCommand(query, conn);
                    cmd.Parameters.Clear();
                    cmd.Parameters.Add(new OdbcParameter("SupportingDocuments", OdbcType.VarChar)).Value = newresult;

                    cmd.Parameters.Add(new OdbcParameter("Id", OdbcType.Int)).Value = PriceListID;
                    cmd.CommandTimeout = 0;
                    cmd.ExecuteNonQuery();
                }


            }
            catch (Exception e1)
            {
                exp.WriteToLog("PriceListDetails.aspx.cs:DeleteFile()", e1.ToString());
            }
        }

        /// <summary>
        /// Reads the IMPORTPATH setting. On an ODBC error it logs, sets a message and returns an
        /// empty string.
        /// </summary>
        protected string GetImportPath()
        {
            string importpath = string.Empty;
            try
            {
                Session["ErrorLocation"] = "PriceListDetails.aspx.cs, GetImportPath()";
                query = "SELECT Name from SETTINGS Where Id ='IMPORTPATH'";
                Session["ErrorPosition"] = "Before executing query";
                importpath = genObj.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], query);
            }
            catch (OdbcException odbcExp)
            {
                exp.WriteToLog("PriceListDetails.aspx.cs:In btnSave_Click() Function:Update ", odbcExp.ToString());
                lblErrorMsg.Text = "Error While Getting Path.";
            }
            return importpath;
        }

        /// <summary>
        /// Loads the stored Remarks of the header into remarkField and txtRemarks, or empty when
        /// the column is null. It runs from Page_Load on every request for an existing list, so
        /// handlers see the stored text in both.
        /// </summary>
        protected void GetRemarkField()
        {
            remarkField = string.Empty;
            Session["ErrorLocation"] = "PriceListDetails.aspx.cs, GetRemarkField()";
            if (conn.State == ConnectionState.Closed)
                conn.Open();
            Session["ErrorPosition"] = "Before executing query";
            query = "SELECT Remarks FROM PriceListMaster WHERE ID = ?";
            cmd.Parameters.Clear();
            cmd = new OdbcCommand(query, conn);
            cmd.Parameters.Add(new OdbcParameter("ID", OdbcType.Int)).Value = PriceListID;
            object result = cmd.ExecuteScalar();
            if (result != null && result != DBNull.Value)
            {
                remarkField = result.ToString();
            }
            txtRemarks.Text = remarkField;  
        }

        /// <summary>
        /// Adds a download link and a delete link to FilesDiv for each stored supporting document.
        /// Link pairs share an index suffix (linkbtnDownload0, linkButtonDelete0), which
        /// LinkButtonDelete_Click uses to find the partner.
        /// </summary>
        protected void CreateControlsForFiles()
        {
            string existedFiles = string.Empty;
               Session["ErrorLocation"] = "PriceListDetails.aspx.cs, CreateControlsForFiles()";
            if (conn.State == ConnectionState.Closed)
                conn.Open();
            query = "SELECT SupportingDocuments FROM PriceListMaster WHERE ID = ?";
            Session["ErrorPosition"] = "Before executing query";
            cmd = new OdbcCommand(query, conn);
            cmd.Parameters.Clear();
            cmd.Parameters.Add(new OdbcParameter("ID", OdbcType.Int)).Value = PriceListID;
            object result = cmd.ExecuteScalar();
            if (result != null && result != DBNull.Value)
            {
                existedFiles = result.ToString();
            }
            if (existedFiles != "")
            {
                string[] FilesExist = existedFiles.Split(',');
                // The loop stops before the last split element, so the stored list is expected to
                // end with a comma: "a.pdf,b.pdf," gives links for a.pdf and b.pdf.
                for (int i = 0; i < FilesExist.Length - 1; i++)
                {
                    LinkButton linkbtn = new LinkButton();
                    linkbtn.ID = "linkbtnDownload" + i;
                    linkbtn.Text = FilesExist[i].ToString();
                    linkbtn.Attributes.Add("runat", "server");
                    linkbtn.Style.Add("margin-left", "15px");
                    linkbtn.Click += new EventHandler(LinkbtnDownload_Click);
                    FilesDiv.Controls.Add(linkbtn);

                    LinkButton lbtndelete = new LinkButton();
                    lbtndelete.ID = "linkButtonDelete" + i;
                    lbtndelete.Text = "<img src='delete.png' height='14' width='14'></img><br>";
                    lbtndelete.Attributes.Add("runat", "server");
                    lbtndelete.Click += new EventHandler(LinkButtonDelete_Click);
                    FilesDiv.Controls.Add(lbtndelete);
                }
            }
        }

        /// <summary>
        /// Marks a file for removal without touching disk or database: hides both links of the pair
        /// and appends the name plus a comma to hdfExistedFiles. Delete() acts on that list only
        /// after a successful save, so closing the window without saving keeps the file attached.
        /// </summary>
        private void LinkButtonDelete_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            LinkButton lDel = (LinkButton)sender;
            string delID = lDel.ID;
            // Takes the index suffix, e.g. linkButtonDelete2 gives "2", which finds
            // linkbtnDownload2.
            string lastchar = delID.Substring("linkButtonDelete".Length);
            LinkButton lCnt = (LinkButton)FilesDiv.FindControl("linkbtnDownload" + lastchar);
            lCnt.Visible = false;
            lDel.Visible = false;
            if (hdfExistedFiles.Value == "")
            {
                hdfExistedFiles.Value = hdfExistedFiles.Value + lCnt.Text + ",";
            }
            else
            {
                hdfExistedFiles.Value = hdfExistedFiles.Value + lCnt.Text + ",";
            }
            BindGrid();
        }

        /// <summary>
        /// Streams &lt;IMPORTPATH&gt;PriceListDocuments\&lt;list id&gt;_&lt;link text&gt; as an
        /// attachment named after the link text. Response.End ends the request once the file is
        /// written.
        /// </summary>
        private void LinkbtnDownload_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            LinkButton lnkbtn = (LinkButton)sender;
            string path = lnkbtn.CommandArgument;
            string filepath = PriceListID + "_" + lnkbtn.Text;

            exp.WriteToLog("LinkbtnDownload_Click function", path);

            string importpath = GetImportPath();
            importpath = importpath + "PriceListDocuments\\";

            string filename = importpath + filepath;
            FileInfo fi = new FileInfo(filename);


            exp.WriteToLog("LinkbtnDownload_Click function", fi.ToString());

            Response.Clear();
            Response.ContentType = "application/octet-stream";
            Response.AddHeader("Content-Disposition", "attachment; filename=" + lnkbtn.Text);
            Response.WriteFile(filename);
            Response.End();
            BindGrid();
        }

    }
}
