/*
 * Edits one link between a distributor's item code and a master item, stored in either ITEMLINK or
 * DATEITEMLINK, in a popup window. Page_Load runs on every request. It reloads the record named by
 * the UniqueItemID query value into page fields and records the original values in dtMasterInfo.
 * It also sets the button states from the user's role XML file and, on the first load only, fills
 * the form controls. btUpdate_Click depends on those reloaded fields. It validates the opening
 * stock and the dealer-end conversion, calls Update_ItemLink, writes audit text, and then
 * refreshes the opener window and closes itself.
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
using System.Xml;
using System.Data.SqlClient;
using prjGridNavigator;
using System.Text.RegularExpressions;

public partial class NewItemLink : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    #region variable declaration
    /// <summary>
    /// Filled from the record in Page_Load. btUpdate_Click then overwrites it through TryParse,
    /// which leaves it at 0 when the text is not a valid integer.
    /// </summary>
    int OpeningStock = 0;
    /// <summary>
    /// These are reloaded from the database on every request, postbacks included. The update
    /// therefore sends the stored distributor, code and bottles-per-case, not values typed into the
    /// form.
    /// </summary>
    string distId, itemCode, itemName, itemId, itemBPC, connectionString, tableName, fromDate, toDate, strItem;
    String module;
    String strLoginId;
    String strOldValue;
    String strNewValue;
    String strOldVal, strNewVal;
    String strColumnName, controlName, UserId, IsLinkUpdated, LastEditDate;
    /// <summary>
    /// QuantityInCase and UnitFromVolume mirror the rbtlQuantityIn index: 1 sets QuantityInCase, 2
    /// sets UnitFromVolume, and 0 leaves both false.
    /// </summary>
    bool QuantityInCase = false;
    bool UnitFromVolume = false;
    OdbcDataReader dataReader1;
    OdbcCommand cmd;
    OdbcDataReader dataReader;
    int UniqueItemID = 0;
    OdbcConnection con;
    /// <summary>
    /// Read from Settings on the first load only. It decides whether the third "In Volume" option
    /// exists.
    /// </summary>
    bool IsUnitFrmVol;

    #endregion

    #region page load
    protected void Page_Load(object sender, EventArgs e)
    {
        // The columns are added again on each request. Each row holds a column name, the control
        // that shows it and its loaded value, with NewValue left empty.
        dtMasterInfo.Columns.Add("TableName");
        dtMasterInfo.Columns.Add("ColumnName");
        dtMasterInfo.Columns.Add("GroupId");
        dtMasterInfo.Columns.Add("ControlName");
        dtMasterInfo.Columns.Add("OldValue");
        dtMasterInfo.Columns.Add("NewValue");
        strLoginId = (String)(Session["LoginId"]);
        string activitystring;
        string childclosestring = "";
        childclosestring = "select name from dbo.Settings where id='ISPOSTLINKRUNNING'";
        activitystring = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], childclosestring);
        // The comparison ignores case, so any casing of "true" blocks link changes while PostLink
        // runs.
        if (activitystring.ToUpper() == "TRUE")
        {

            btUpdate.Enabled = false;
            btDelete.Enabled = false;
            errLbl.Text = "Changing Link not allowed, PostLink is Running";
        }
        connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        con = new OdbcConnection();
        con.ConnectionString = connectionString;
        // This runs before the try block, so a missing or non-numeric UniqueItemID throws out of
        // Page_Load unlogged.
        UniqueItemID = Convert.ToInt32(Request.QueryString["UniqueItemID"].ToString());
        tableName = Request.QueryString["TableName"];
        Userids = strLoginId;
        // Only ITEMLINK hides the to-date, because only DATEITEMLINK rows carry a date range.
        if (tableName == "ITEMLINK")
        {
            lblToDate.Visible = false;
            txtToDate.Visible = false;
        }
        else
        {
            lblToDate.Visible = true;
            txtToDate.Visible = true;
        }
        module = Request.QueryString["module"];
        // Any module value other than "New" or "Linked" leaves the delete button as it was.
        if (module == "New")
        {
            btDelete.Enabled = false;
        }
        else if (module == "Linked")
        {
            btDelete.Enabled = true;
        }
        // A missing ItemClassificationCriteria session value throws here.
        aceCname.ContextKey = Session["ItemClassificationCriteria"].ToString();
        OdbcConnection con1 = new OdbcConnection();
        
        con1.ConnectionString = connectionString;


        #region try
        try
        {
            con.Open();
            cmd = new OdbcCommand();
            cmd.Connection = con;
            // Both queries alias their columns to the same names so the reads below work for
            // either table. DATEITEMLINK supplies a constant 0 as openingstock, and ITEMLINK uses
            // insertdate as its from-date. Style 106 formats dates as day, abbreviated month and
            // year.
            if (tableName == "ITEMLINK")
            {
                cmd.CommandText = "select itemlink.Distributorid,itemlink.code as itemcode,name as itemname,itemlink.bottlepercase,targetid as itemid, convert(char(11),itemlink.insertdate,106) as fromdate,itemlink.openingstock,QuantityInCase, UnitFromVolume, DealerEndConversion,IsLinkUpdated,UserId,LastEditDate from itemlink where id='" + UniqueItemID.ToString() + "'";
 
            }
            if (tableName == "DATEITEMLINK")
            {
                cmd.CommandText = "select DATEITEMLINK.Distributorid,DATEITEMLINK.code as itemcode,name as itemname,DATEITEMLINK.bottlepercase,targetid as itemid, convert(char(11),DATEITEMLINK.fromdate,106) as fromdate,convert(char(11),DATEITEMLINK.todate,106) as todate,0 as openingstock, QuantityInCase, UnitFromVolume,DealerEndConversion,IsLinkUpdated,UserId,LastEditDate from DATEITEMLINK where id='" + UniqueItemID.ToString() + "'";
            }
            dataReader = cmd.ExecuteReader();
            // Only the first row is used. If no row matches, every field stays unset and no rows
            // go into dtMasterInfo.
            if (dataReader.Read())
            {
                cmd = new OdbcCommand();
                OdbcCommand cmd2 = new OdbcCommand(); 
                con1.Open();
                cmd2.Connection = con1; 
                // The remark is read on the separate connection con1, because dataReader still
                // holds con open.
                cmd2.CommandText = "Select Remarks from ItemLinkRemark where ItemLinkId = '" + UniqueItemID.ToString() + "'";
                dataReader1 = cmd2.ExecuteReader();
                if (dataReader1.Read())
                {
                    strRemark = dataReader1["Remarks"].ToString();
                }
                distId = dataReader["DistributorId"].ToString();
                itemCode = dataReader["ItemCode"].ToString();
                itemName = dataReader["ItemName"].ToString();
                itemId = dataReader["ItemId"].ToString();
                itemBPC = dataReader["BottlePerCase"].ToString();
                fromDate = dataReader["FromDate"].ToString();
                if (tableName == "DATEITEMLINK")
                {
                    toDate = dataReader["ToDate"].ToString();
                }
                // An empty openingstock value makes Convert.ToInt32 throw. The catch logs it and
                // the remaining fields of this block are skipped.
                OpeningStock = Convert.ToInt32(dataReader["OpeningStock"].ToString());
                UserId = dataReader["UserId"].ToString();
                IsLinkUpdated = dataReader["IsLinkUpdated"].ToString();
                LastEditDate = dataReader["LastEditDate"].ToString();

                if (!string.IsNullOrEmpty(itemId))
                {
                    dtMasterInfo.Rows.Add("", "TargetId", "", "hdfItemid", itemId, "");
                }
                // The indexer never returns null for a database null; it returns DBNull, whose
                // ToString is "". The empty-string test is what skips null columns. bool.Parse
                // needs the text "True" or "False".
                if (dataReader["QuantityInCase"] != null && dataReader["QuantityInCase"].ToString() != "")
                {
                    QuantityInCase = bool.Parse(dataReader["QuantityInCase"].ToString());
                    dtMasterInfo.Rows.Add("", "QuantityInCase", "", "rbtlQuantityIn", QuantityInCase, "");
                }
                if (dataReader["UnitFromVolume"] != null && dataReader["UnitFromVolume"].ToString() != "")
                {
                    UnitFromVolume = bool.Parse(dataReader["UnitFromVolume"].ToString());
                    // Both quantity flags name rbtlQuantityIn, because that one radio list
                    // represents both.
                    dtMasterInfo.Rows.Add("", "UnitFromVolume", "", "rbtlQuantityIn", UnitFromVolume, "");
                }
                if (dataReader["DealerEndConversion"] != null && dataReader["DealerEndConversion"].ToString() != "")
                {
                    DealerEndConversion = double.Parse(dataReader["DealerEndConversion"].ToString());
                    dtMasterInfo.Rows.Add("", "DealerEndConversion", "", "txtDealerEndConv", DealerEndConversion, "");
                }
                if (tableName == "DATEITEMLINK")
                {
                    if (!string.IsNullOrEmpty(fromDate))
                    {
                        dtMasterInfo.Rows.Add("", "FromDate", "", "txtFromDate", fromDate, "");
                    }
                    if (!string.IsNullOrEmpty(toDate))
                    {
                        dtMasterInfo.Rows.Add("", "ToDate", "", "txtToDate", toDate, "");
                    }
                }
                else if (tableName == "ITEMLINK")
                {
                    // For ITEMLINK the from-date is stored under InsertDate, matching the column
                    // it was read from.
                    if (!string.IsNullOrEmpty(fromDate))
                    {
                        dtMasterInfo.Rows.Add("", "InsertDate", "", "txtFromDate", fromDate, "");
                    }
                    dtMasterInfo.Rows.Add("", "OpeningStock", "", "txtOpeningStock", OpeningStock, "");
                }
                if (!string.IsNullOrEmpty(strRemark))
                {
                    dtMasterInfo.Rows.Add("", "Remark", "", "txtRemark", strRemark, "");
                }

                // Keeps the snapshot of original values in view state so it survives postbacks.
                ViewState["dtMasterInfo"] = dtMasterInfo;

                // Before-image for the audit log. For ITEMLINK toDate is null and concatenates as
                // empty text.
                valuesBeforeOperation = "Before Changes in Itemlink Record with Distributorid=" + distId + ",ItemCode=" + itemCode + ",ItemName=" + itemName + ",ItemId=" + itemId + ",BPC=" + itemBPC + ",From Date=" + fromDate + ",To Date=" + toDate + ",OpeningStock=" + OpeningStock + ",QuantityInCase=" + QuantityInCase.ToString() + ",UnitFromVolume=" + UnitFromVolume.ToString() + ",DealerEndConversion=" + DealerEndConversion.ToString() + ",Remark=" + strRemark;
            }
        #endregion

        #region catch
        }
        catch ( Exception exx)
        {
            // Errors are logged, not rethrown, so the page still renders with whatever fields were
            // set before the failure.
            exp.WriteToLog("NewLink.aspx.cs, Page_load Event", exx.ToString());
        }
        finally
        {
            // The role file is named from the login id. A null XmlResolver stops external
            // references in it from being resolved. AddWithChildren flattens its text values into
            // lbNodes.
            XmlTextReader reader = new XmlTextReader(HttpContext.Current.Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML"));
            reader.WhitespaceHandling = WhitespaceHandling.None;
            reader.XmlResolver = null;
            XmlDocument doc = new XmlDocument();
            doc.Load(reader);
            reader.Close();
            XmlNode xnod = doc.DocumentElement;
            AddWithChildren(xnod, 1);
            // Role entries can re-enable buttons. "Update" enables when the id query value is
            // anything but "", including when it is absent (null). "Add" enables only when id is
            // present and exactly "".
            foreach (ListItem item in lbNodes.Items)
            {
                switch (item.ToString())
                {
                    case "ItemLink - Update":
                        if (Request.QueryString["id"] != "")
                            btUpdate.Enabled = true;
                        break;
                    case "ItemLink - Delete":
                        btDelete.Enabled = true;
                        break;
                    case "ItemLink - Add":
                        if (Request.QueryString["id"] == "")
                            btUpdate.Enabled = true;
                        break;
                    default:
                        break;
                }
            }
            // The absolute expiry in the past and the no-cache header stop the browser from
            // reusing a cached copy of this popup.
            Response.Buffer = true;
            Response.ExpiresAbsolute = DateTime.Now.AddDays(-1d);
            Response.Expires = 0;
            Response.CacheControl = "no-cache";
            if (con.State == ConnectionState.Open)
                con.Close();
            if (con1.State == ConnectionState.Open)
                con1.Close();
        }
        #endregion

        #region page not post back
        if (!IsPostBack)
        {
            // Lists the date-ranged links for the same distributor and code, with single quotes
            // doubled. Style 105 shows dates as day-month-year with dashes.
            dSet = link.FillDropDown(connectionString, "DATEITEMLINK", "SELECT TARGETID AS ID, NAME + ' | ' + convert(varchar(10),FROMDATE, 105)  + ' | ' + convert(varchar(10),TODATE, 105) as Details FROM DATEITEMLINK WHERE DISTRIBUTORID='" + (distId ?? "").Replace("'", "''") + "' AND CODE='" + (itemCode ?? "").Replace("'", "''") + "'");
            rblPreviousLink.DataSource = dSet;
            rblPreviousLink.DataTextField = "Details";
            rblPreviousLink.DataValueField = "ID";
            rblPreviousLink.DataBind();
            string sql = "select name from Settings where Id = 'IsUnitFromVolume'";
            OdbcCommand cmd = new OdbcCommand();
            con.Open();
            cmd.Connection = con;
            cmd.CommandText = sql;
            // The Settings value must be the text "True" or "False", or bool.Parse throws here
            // uncaught.
            IsUnitFrmVol = bool.Parse(cmd.ExecuteScalar().ToString());
            // The option order matters: btUpdate_Click maps index 1 to case and index 2 to volume.
            rbtlQuantityIn.Items.Insert(0, "In Unit");
            rbtlQuantityIn.Items.Insert(1, "In Case");
            if (IsUnitFrmVol)
            {
                rbtlQuantityIn.Items.Insert(2, "In Volume");
            }
            strItem = genObj.getLabelName("ITEM");
            // The labels use the ITEM label without its last two characters. Substring throws if
            // that label is shorter than two characters.
            lblItemCode.Text = strItem.Substring(0, strItem.Length - 2) + " Code :";
            lblItemName.Text = strItem.Substring(0, strItem.Length - 2) + " Name :";
            lblItem.Text = strItem;
            txtCode.Text = itemCode;
            txtName.Text = itemName;
            txtBottlePerCase.Text = itemBPC;
            txtFromDate.Text = fromDate;
            if (tableName == "DATEITEMLINK")
            {
                txtToDate.Text = toDate;
            }
            txtOpeningStock.Text = OpeningStock.ToString();
            txtDealerEndConv.Text = DealerEndConversion.ToString();
            txtRemark.Text = strRemark;

            sql = "select UnitFromVolume from PDistributor where distributorid = ?";
            cmd = new OdbcCommand();
            cmd.Connection = con;
            cmd.CommandText = sql;
            cmd.Parameters.AddWithValue("@distId", distId ?? "");
            // Both distributor flags must parse as booleans. They lock the quantity choice for
            // distributors that take units from volume or from a text file.
            bool isUPCFromVol = bool.Parse(cmd.ExecuteScalar().ToString());

            sql = "select UPCFromTextFile from PDistributor where distributorid = ?";
            cmd = new OdbcCommand();
            cmd.Connection = con;
            cmd.CommandText = sql;
            cmd.Parameters.AddWithValue("@distId", distId ?? "");
            bool isUPCFromTxt = bool.Parse(cmd.ExecuteScalar().ToString());

            // Later assignments win. For example, a distributor with UnitFromVolume set and a
            // record with QuantityInCase true first gets index 2 (when "In Volume" exists) and
            // ends on index 1, with the list disabled.
            rbtlQuantityIn.SelectedIndex = 0;
            if (isUPCFromVol)
            {
                rbtlQuantityIn.Enabled = false;
                if (rbtlQuantityIn.Items.Count > 2)
                    rbtlQuantityIn.SelectedIndex = 2;
            }
            if (isUPCFromTxt)
            {
                rbtlQuantityIn.Enabled = false;
                rbtlQuantityIn.SelectedIndex = 1;
            }
            if (QuantityInCase == true)
            {
                rbtlQuantityIn.SelectedIndex = 1;
            }
            if (UnitFromVolume == true && rbtlQuantityIn.Items.Count > 2)
            {
                rbtlQuantityIn.SelectedIndex = 2;
            }
            DataSet dsItems;
            dsItems = link.FillDropDown(connectionString, "ItemMaster", "select ItemId id,Item name from PItem order by name");
            cmbItemName.DataSource = dsItems.Tables["ItemMaster"];
            cmbItemName.DataTextField = "Name";
            cmbItemName.DataValueField = "id";
            cmbItemName.DataBind();
            // The placeholder is inserted at index 0 after binding, so it shows the ITEM label
            // without its last two characters.
            cmbItemName.Items.Insert(0, "Select " + strItem.Substring(0, strItem.Length - 2));
            if (itemId != null && itemId != "")
            {
                cmbItemName.SelectedValue = itemId;
                hdfItemid.Value = itemId;
                cmd = new OdbcCommand();
                cmd.Connection = con;
                try
                {
                    // Appends " (CLOSED)" to inactive items. Convert.ToString turns a missing row
                    // into "".
                    sql = "SELECT DISTINCT CASE WHEN isActive = 1 then RTRIM(Item) when isActive = 0 then RTRIM(Item) + ' (CLOSED)' end  as Name FROM VW_PITEM where itemid = ?";
                    cmd.CommandText = sql;
                    cmd.Parameters.AddWithValue("@itemId", itemId);
                    txtItemCode.Text = Convert.ToString(cmd.ExecuteScalar()); ;
                }
                #region catch
                catch (Exception ex)
                {
                    exp.WriteToLog("NewLink.aspx.cs, Page_load Event", ex.ToString());
                }
                finally
                {
                    if (con.State == ConnectionState.Open)
                        con.Close();
                }
                #endregion
            }
            // Closes con for records with no item id, where the inner finally above never ran.
            if (con.State == ConnectionState.Open)
                con.Close();
        }
        #endregion
    }
    #endregion

    #region AddWithChildren
    //TO ADD THE NODE VALUES INTO THE LIST FOR ROLE CHECK
    private void AddWithChildren(XmlNode xnod, int intLevel)
    {
        string strPad = new String(' ', 2 * intLevel);
        XmlNode xnodWorking;
        // Elements have a null Value, so only text-like nodes are added. The recursion walks
        // children in document order, depth first.
        if (xnod.Value != null)
        {
            string strVal = xnod.Value;
            {
                lbNodes.Items.Add(strVal);
            }
        }
        if (xnod.NodeType == XmlNodeType.Element)
        {
            XmlNamedNodeMap mapAttributes = xnod.Attributes;
            foreach (XmlNode xnodAttribute in mapAttributes)
            {
            }
            if (xnod.HasChildNodes)
            {
                for (xnodWorking = xnod.FirstChild; xnodWorking != null; xnodWorking = xnodWorking.NextSibling)
                {
                    AddWithChildren(xnodWorking, intLevel + 1);
                }
            }
        }
    }
    #endregion
    #region btCancel_Click
    protected void btCancel_Click(object sender, EventArgs e)
    {
        // Closing is done by script in the response, since the page runs in a browser popup.
        Close();
    }
    #endregion

    #region Close
    void Close()
    {
        string script = "<SCRIPT language=javascript>window.close();</SCRIPT>";
        Response.Write(script);
    }
    #endregion

    #region btUpdate_Click
    protected void btUpdate_Click(object sender, EventArgs e)
    {
        strOldVal = strNewVal = string.Empty;
        string res = string.Empty;
        // A chosen previous link takes precedence over hdfItemid. If both are empty, nothing runs,
        // res stays empty and the window simply closes.
        string selectedItem = rblPreviousLink.SelectedValue.ToString();
        if (hdfItemid.Value.ToString() != "" || selectedItem != "")
        {
            string strItemId = string.Empty;
            if (selectedItem != "")
                strItemId = selectedItem;
            else
                strItemId = hdfItemid.Value.ToString();
            // A non-numeric or empty opening stock sets an error message and blocks the update.
            if (!int.TryParse(txtOpeningStock.Text, out OpeningStock))
                res = "Please enter valid OpeningStock number";
            // Only an empty name is replaced from the textbox. A null name, when no record loaded,
            // is kept.
            if (itemName == "")
                itemName = txtName.Text;
            fromDate = txtFromDate.Text;
            toDate = txtToDate.Text;
            if (rbtlQuantityIn.SelectedIndex == 1)
                QuantityInCase = true;
            else
                QuantityInCase = false;
            if (rbtlQuantityIn.SelectedIndex == 2)
                UnitFromVolume = true;
            else
                UnitFromVolume = false;
            // With an empty textbox the value stays 1 but isValidDealerEnd stays false, so the
            // "valid number" error is shown. The pattern allows up to six digits and an optional
            // point with up to four decimals. "12.5" gives 12.5, "1." gives 1, and "0" matches but
            // fails the greater-than-zero check.
            double dblDealerEnd = 1;
            bool isValidDealerEnd = false;
            if (txtDealerEndConv.Text != "")
            {
                Regex rx = new Regex(@"^(([0-9]\d{0,5}))(\.\d{0,4})?$",
                                         RegexOptions.Compiled | RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
                if (rx.IsMatch(txtDealerEndConv.Text))
                {
                    dblDealerEnd = double.Parse(txtDealerEndConv.Text);
                    isValidDealerEnd = true;
                }
                else
                {
                    isValidDealerEnd = false;
                }
            }
            if (dblDealerEnd <= 0)
            {
                res = "DealerEndConversion must be greater then 0";
            }
            else if (!isValidDealerEnd)
            {
                res = "Please enter valid DealerEndConversion number";
            }
            else if (res == string.Empty)
            {
                WriteToSelsalixAuditLog("Log in into " + tableName + " update");
                if (tableName == "ITEMLINK")
                {
                    // The two calls differ only in the to-date, which ITEMLINK rows do not have.
                    // strItemId is the new target and itemId the original one.
                    res = Update_ItemLink(connectionString, distId, itemCode, itemName, itemBPC, strItemId, tableName, fromDate, "", OpeningStock, UniqueItemID, itemId, QuantityInCase, UnitFromVolume, dblDealerEnd, strLoginId);
                }
                if (tableName == "DATEITEMLINK")
                {
                    res = Update_ItemLink(connectionString, distId, itemCode, itemName, itemBPC, strItemId, tableName, fromDate, toDate, OpeningStock, UniqueItemID, itemId, QuantityInCase, UnitFromVolume, dblDealerEnd, strLoginId);
                }
                // The after-image appends the new values to the before-image built in Page_Load.
                // Userids was set from the login id there.
                valuesAfterOperation = valuesBeforeOperation + " Changed to " + "ItemName=" + itemName + ",ItemId=" + strItemId + ",BPC=" + itemBPC + ",From Date=" + fromDate + ",To Date=" + toDate + ",OpeningStock=" + OpeningStock + ",QuantityInCase=" + QuantityInCase.ToString() + ",UnitFromVolume=" + UnitFromVolume.ToString() + ",DealerEndConversion=" + dblDealerEnd.ToString();
                areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, Userids, valuesAfterOperation, System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
            }
        }
        // On success, script clicks btnSelectedRecord in the opener to refresh it and then closes
        // this popup. Otherwise the validation message, or the text returned by Update_ItemLink,
        // is shown.
        if (res == string.Empty)
        {
            Response.Write("<script language='javascript'> {window.opener.document.getElementById('btnSelectedRecord').click();self.window.close();} </script>");
        }
        else
        {
            lblErrorMsg.Text = res;
        }
    }
    #endregion
}
