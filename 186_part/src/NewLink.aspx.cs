/*
 * Shows one item-link record for editing and saves the item it is linked to. The record comes from
 * ITEMLINK or DATEITEMLINK, chosen by the TableName query value. Page_Load runs on every request
 * and reads the record and its remark into the page fields. It also stores the original values in
 * dtMasterInfo in ViewState, builds the "before" audit text, and sets the Update and Delete
 * buttons from the login's role XML file. The controls are filled on the first request only.
 * btUpdate_Click relies on the fields Page_Load filled earlier in the same request. It checks the
 * dealer-end conversion, calls Update_ItemLink, writes the audit log, and on success refreshes the
 * opener window and closes this one.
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
using System.Data.OleDb;
using System.Data.Odbc;
using Microsoft.Office.Interop.Excel;
using System.Text.RegularExpressions;
using System.Web.Mail;
using System.Xml;

public partial class NewItemLink : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    #region Global Variables

        /// <summary>
        /// Opening stock read from the record; the DATEITEMLINK query always selects 0 for it.
        /// </summary>
        int OpeningStock;
        string distId;
        string itemCode;
        string itemName;
        string itemId;
        string itemBPC;
        string connectionString;
        string tableName;
        string fromDate;
        string toDate;
        string strItem;
        string module;
        string strLoginId;
        string strOldValue;
        string strNewValue;
        string strOldVal;
        string strNewVal;
        string strColumnName;
        string controlName;
        string UserId;
        string IsLinkUpdated;
        string LastEditDate;
        bool QuantityInCase;
        bool UnitFromVolume;
        /// <summary>
        /// Reader for the optional ItemLinkRemark row; it runs on its own connection.
        /// </summary>
        OdbcDataReader dataReader1;
        OdbcCommand cmd;
        OdbcDataReader dataReader;
        /// <summary>
        /// Record id taken from the UniqueItemID query value; a missing or non-numeric value throws
        /// before any database work.
        /// </summary>
        int UniqueItemID;
        OdbcConnection con;
        /// <summary>
        /// Mirrors the IsUnitFromVolume setting; when true, the quantity list gets a third "In
        /// Volume" choice.
        /// </summary>
        bool IsUnitFrmVol = false;

    #endregion

    #region Page Load
        private void Page_Load(object sender, System.EventArgs e)
        {
            // The column order must match the object arrays added below: TableName, ColumnName,
            // GroupId, ControlName, OldValue, NewValue. Only ColumnName, ControlName and OldValue
            // are filled here.
            dtMasterInfo.Columns.Add("TableName");
            dtMasterInfo.Columns.Add("ColumnName");
            dtMasterInfo.Columns.Add("GroupId");
            dtMasterInfo.Columns.Add("ControlName");
            dtMasterInfo.Columns.Add("OldValue");
            dtMasterInfo.Columns.Add("NewValue");
            strLoginId = (string)(Session["LoginId"]);
            string strPostLinkStatus;
            string strSQL = "";
            // When this setting reads TRUE in any letter case, updates and deletes are blocked.
            // The check is repeated after role access is applied so that role rights cannot
            // re-enable the buttons.
            strSQL = "select name from dbo.Settings where id='ISPOSTLINKRUNNING'";
            strPostLinkStatus = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSQL);
            if (strPostLinkStatus.ToUpper() == "TRUE")
            {
                btUpdate.Enabled = false;
                btDelete.Enabled = false;
                errLbl.Text = "Changing Link not allowed, PostLink is Running";
             }
      
            connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            con = new OdbcConnection();
            con.ConnectionString = connectionString;
            UniqueItemID = Convert.ToInt32(Request.QueryString["UniqueItemID"].ToString());
            tableName = Request.QueryString["TableName"];
            Userids = Request.QueryString["uid"];
            // ITEMLINK rows have no end date, so the to-date controls are hidden for that table.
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
            // Any module value other than New or Linked leaves the Delete button as the markup set
            // it.
            if (module == "New")
            {
                btDelete.Enabled = false;
            }
            else if (module == "Linked")
            {
                btDelete.Enabled = true;
            }

            // ToString throws if the ItemClassificationCriteria session value is missing.
            aceItemValue.ContextKey = Session["ItemClassificationCriteria"].ToString();

            // A separate connection is used so the remark query can run while dataReader is still
            // open on con.
            OdbcConnection remarkCon = new OdbcConnection();
            remarkCon.ConnectionString = connectionString;
            try
            {
                
                con.Open();
                cmd = new OdbcCommand();
                cmd.Connection = con;
                if (tableName == "ITEMLINK")
                {
                    cmd.CommandText = "select itemlink.Distributorid,itemlink.code as itemcode,name as itemname,itemlink.bottlepercase,targetid as itemid, convert(char(11),itemlink.insertdate,106) as fromdate,itemlink.openingstock,QuantityInCase, UnitFromVolume, DealerEndConversion,IsLinkUpdated,UserId,LastEditDate from itemlink where id='" + UniqueItemID.ToString() +"'";
                }
                if (tableName == "DATEITEMLINK")
                {
                    // The constant 0 as openingstock lets the shared Convert.ToInt32 below work
                    // for both tables.
                    cmd.CommandText = "select DATEITEMLINK.Distributorid,DATEITEMLINK.code as itemcode,name as itemname,DATEITEMLINK.bottlepercase," 
                    + "targetid as itemid, convert(char(11),DATEITEMLINK.fromdate,106) as fromdate,convert(char(11),DATEITEMLINK.todate,106) as todate,"
                    + "0 as openingstock, QuantityInCase, UnitFromVolume,DealerEndConversion,IsLinkUpdated,UserId,LastEditDate from DATEITEMLINK where id='" 
                    + UniqueItemID.ToString() +"'";
                }
                dataReader = cmd.ExecuteReader();
                // Only the first matching row is used. With no row, the fields keep their defaults
                // and dtMasterInfo is not saved to ViewState.
                if (dataReader.Read())
                {
                    cmd = new OdbcCommand();
                    OdbcCommand cmd1 = new OdbcCommand();
                    remarkCon.Open();
                    cmd1.Connection = remarkCon;
                    cmd1.CommandText = "Select Remarks from ItemLinkRemark where ItemLinkId = '" + UniqueItemID.ToString() + "'";
                    dataReader1 = cmd1.ExecuteReader();
                    // A record may have no remark; in that case strRemark is not set here.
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
                    // A NULL opening stock becomes "", which makes Convert.ToInt32 throw. The
                    // catch below then logs it, and the later fields stay unset.
                    OpeningStock = Convert.ToInt32(dataReader["OpeningStock"].ToString());
                    UserId = dataReader["UserId"].ToString();
                    IsLinkUpdated = dataReader["IsLinkUpdated"].ToString();
                    LastEditDate = dataReader["LastEditDate"].ToString();

                    // Each row pairs a database column with the control that edits it and its
                    // original value; NewValue is left empty.
                    if (!String.IsNullOrEmpty(itemId))
                        dtMasterInfo.Rows.Add(new object[] { "", "TargetId", "", "hdfItemid", itemId, "" });

                    // A database NULL turns into "" through ToString, so NULL flags are skipped.
                    // bool.Parse accepts "True" or "False" in any case.
                    if (dataReader["QuantityInCase"] != null && dataReader["QuantityInCase"].ToString() != "")
                    {
                        QuantityInCase = bool.Parse(dataReader["QuantityInCase"].ToString());
                        dtMasterInfo.Rows.Add(new object[] { "", "QuantityInCase", "", "rbtlQuantityIn", QuantityInCase, "" });
                    }
                    if (dataReader["UnitFromVolume"] != null && dataReader["UnitFromVolume"].ToString() != "")
                    {
                        UnitFromVolume = bool.Parse(dataReader["UnitFromVolume"].ToString());
                        // QuantityInCase and UnitFromVolume both map to rbtlQuantityIn, because
                        // one radio list holds both choices.
                        dtMasterInfo.Rows.Add(new object[] { "", "UnitFromVolume", "", "rbtlQuantityIn", UnitFromVolume, "" });
                    }
                    
                    if (dataReader["DealerEndConversion"] != null && dataReader["DealerEndConversion"].ToString() != "")
                    {
                        DealerEndConversion = double.Parse(dataReader["DealerEndConversion"].ToString());
                        dtMasterInfo.Rows.Add(new object[] { "", "DealerEndConversion", "", "txtDealerEndConv", DealerEndConversion, "" });
                    }
                    
                    // The start date is stored under FromDate for DATEITEMLINK and under
                    // InsertDate for ITEMLINK. Opening stock is recorded only for ITEMLINK.
                    if (tableName == "DATEITEMLINK")
                    {
                        if (!String.IsNullOrEmpty(fromDate))
                            dtMasterInfo.Rows.Add(new object[] { "", "FromDate", "", "txtFromDate", fromDate, "" });
                        if (!String.IsNullOrEmpty(toDate))
                            dtMasterInfo.Rows.Add(new object[] { "", "ToDate", "", "txtToDate", toDate, "" });
                    }
                    else if (tableName == "ITEMLINK")
                    {
                        if (!String.IsNullOrEmpty(fromDate))
                            dtMasterInfo.Rows.Add(new object[] { "", "InsertDate", "", "txtFromDate", fromDate, "" });

                        dtMasterInfo.Rows.Add(new object[] { "", "OpeningStock", "", "txtOpeningStock", OpeningStock, "" });
                    }
                    if (!String.IsNullOrEmpty(strRemark))
                        dtMasterInfo.Rows.Add(new object[] { "", "Remark", "", "txtRemark", strRemark, "" });

                    // The table is rebuilt on every load and stored in ViewState, so it reflects
                    // the database values at the time of the current request.
                    ViewState["dtMasterInfo"] = dtMasterInfo;

                    // For ITEMLINK, toDate is null here and adds nothing to the text.
                    // btUpdate_Click appends the new values to this text for the audit log.
                    valuesBeforeOperation = "Before Changes in Itemlink Record with Distributorid=" + distId + ",ItemCode=" + itemCode + ",ItemName=" + itemName + ",ItemId=" + itemId + ",BPC=" + itemBPC + ",From Date=" + fromDate + ",To Date=" + toDate + ",OpeningStock=" + OpeningStock + ",QuantityInCase=" + QuantityInCase.ToString() + ",UnitFromVolume=" + UnitFromVolume.ToString() + ",DealerEndConversion=" + DealerEndConversion.ToString() + ",Remark=" + strRemark;                    
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, so the page goes on with whatever fields were
                // set before the failure.
                exp.WriteToLog("NewLink.aspx.cs, Page_load Event", ex.ToString());
            }
            finally
            {
                #region To button Enable Disable

                // This runs in finally so the buttons are set even when reading the record failed.
                // The file is named after the login id, so a login without a role file throws from
                // here.
                XmlTextReader textReader = new XmlTextReader(HttpContext.Current.Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML"));
                textReader.WhitespaceHandling = WhitespaceHandling.None;
                // With a null resolver, DTDs and external entities in the role file are not
                // fetched.
                textReader.XmlResolver = null;
                XmlDocument doc = new XmlDocument();
                doc.Load(textReader);
                textReader.Close();
                XmlNode root = doc.DocumentElement;
                // Flattens every text value in the role file into lbNodes, so the switch below
                // compares exact strings.
                AddWithChildren(root, 1);
                foreach (ListItem lChild in lbNodes.Items)
                {

                    switch (lChild.ToString())
                    {
                        case "ItemLink - Update":
                            // A missing id query value is null, and null differs from "", so
                            // Update is enabled. "ItemLink - Add" enables Update only when id is
                            // present but empty.
                            if ((Request.QueryString["id"] != ""))
                            {
                                btUpdate.Enabled = true;
                            }
                            break;

                        case "ItemLink - Delete":
                            btDelete.Enabled = true;
                            break;
                        case "ItemLink - Add":
                            if (Request.QueryString["id"] == "")
                            {
                                btUpdate.Enabled = true;
                            }
                            break;
                    }
                }

                // This is applied last, so a running PostLink always disables both buttons, and a
                // New module keeps Delete off whatever the role grants.
                if (strPostLinkStatus.ToUpper() == "TRUE")
                {
                    btUpdate.Enabled = false;
                    btDelete.Enabled = false;
                }
                else if (module == "New")
                {
                    btDelete.Enabled = false;
                }
                #endregion
                // Stops the browser from caching the page, so every open reads the record afresh.
                Response.Buffer = true;
                Response.ExpiresAbsolute = DateTime.Now.AddDays(-1d);
                Response.Expires = 0;
                Response.CacheControl = "no-cache";
                if (con.State == ConnectionState.Open)
                    con.Close();
                if (dataReader1 != null && !dataReader1.IsClosed)
                    dataReader1.Close();
                if (remarkCon.State == ConnectionState.Open)
                    remarkCon.Close();
            }

            #region Check for checkbox

                // On postbacks the controls keep their posted values, so fresh database values
                // never overwrite user edits.
                if (!IsPostBack)
                {
                    // Lists earlier date-ranged links for the same distributor and code as "name |
                    // dd-mm-yyyy | dd-mm-yyyy" (style 105), valued by TARGETID. Quotes are doubled
                    // before they are placed in the SQL.
                    dSet = link.FillDropDown(connectionString, "DATEITEMLINK", "SELECT TARGETID AS ID, NAME + ' | ' + convert(varchar(10),FROMDATE, 105)  + ' | ' + convert(varchar(10),TODATE, 105) as Details FROM DATEITEMLINK WHERE DISTRIBUTORID='" + (distId ?? "").Replace("'", "''") + "' AND CODE='" + (itemCode ?? "").Replace("'", "''") + "'");
                    rblPreviousLink.DataSource = dSet;
                    rblPreviousLink.DataTextField = "Details";
                    rblPreviousLink.DataValueField = "ID";
                    rblPreviousLink.DataBind();
                    string query = "select name from Settings where Id = 'IsUnitFromVolume'";
                    OdbcCommand command = new OdbcCommand();
                    // Reopened after the finally above closed it; the outer finally at the end
                    // closes it again.
                    con.Open();
                    try
                    {
                    command.Connection = con;
                    command.CommandText = query;
                    // If the setting row is missing or not a boolean, an exception is thrown. This
                    // try has no catch, so the exception leaves Page_Load.
                    IsUnitFrmVol = bool.Parse(command.ExecuteScalar().ToString());
                    // The list positions matter: btUpdate_Click treats index 1 as QuantityInCase
                    // and index 2 as UnitFromVolume.
                    rbtlQuantityIn.Items.Insert(0, "In Unit");
                    rbtlQuantityIn.Items.Insert(1, "In Case");
                    if (IsUnitFrmVol)
                    rbtlQuantityIn.Items.Insert(2, "In Volume");
                    
                    strItem = genObj.getLabelName("ITEM");

                    // The last two characters of the label are dropped; a label of "Product :"
                    // gives "Product Code :". A label shorter than two characters throws.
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

                    string query1 = "select UnitFromVolume from PDistributor where distributorid = ?";
                    OdbcCommand command1 = new OdbcCommand();
                    command1.Connection = con;
                    command1.CommandText = query1;
                    command1.Parameters.AddWithValue("@distributorid", distId ?? "");
                    // Distributor-level flags that can lock the quantity choice regardless of the
                    // record.
                    bool IsUnitFromVolume = bool.Parse(command1.ExecuteScalar().ToString());

                    string query2 = "select UPCFromTextFile from PDistributor where distributorid = ?";
                    OdbcCommand command2 = new OdbcCommand();
                    command2.Connection = con;
                    command2.CommandText = query2;
                    command2.Parameters.AddWithValue("@distributorid", distId ?? "");
                    bool UPCFromTextFile = bool.Parse(command2.ExecuteScalar().ToString());

                    // Later checks override earlier ones. The choice starts at unit, then
                    // distributor volume, then distributor UPCFromTextFile (case), then the
                    // record's own flags. Example: the distributor has UnitFromVolume true and the
                    // record has QuantityInCase true, so the list is disabled and shows index 1.
                    rbtlQuantityIn.SelectedIndex = 0;

                    if (IsUnitFromVolume)
                    {
                        rbtlQuantityIn.Enabled = false;
                        rbtlQuantityIn.SelectedIndex = 2;
                    }
                    if (UPCFromTextFile)
                    {
                        rbtlQuantityIn.Enabled = false;
                        rbtlQuantityIn.SelectedIndex = 1;
                    }
                    if (QuantityInCase)
                    {
                        rbtlQuantityIn.SelectedIndex = 1;
                    }
                    if (UnitFromVolume)
                    {
                        rbtlQuantityIn.SelectedIndex = 2;
                    }

                    // After binding, a placeholder is inserted at index 0, so real items start at
                    // index 1.
                    DataSet ds = link.FillDropDown(connectionString, "ItemMaster", "select ItemId id,Item name from PItem order by name");
                    cmbItemName.DataSource = ds.Tables["ItemMaster"];
                    cmbItemName.DataTextField = "Name";
                    cmbItemName.DataValueField = "id";
                    cmbItemName.DataBind();
                    cmbItemName.Items.Insert(0, "Select " + strItem.Substring(0, strItem.Length - 2));
                    if ((itemId != null) && (itemId != ""))
                    {
                        // hdfItemid carries the current target to btUpdate_Click when no previous
                        // link is selected.
                        cmbItemName.SelectedValue = itemId;
                        hdfItemid.Value = itemId;

                        OdbcCommand command_itemCode = new OdbcCommand();
                        command_itemCode.Connection = con;
                        try
                        {
                            // Inactive items get " (CLOSED)" appended to their name;
                            // Convert.ToString turns a missing row into "".
                            string item_code_sql = "SELECT DISTINCT CASE WHEN isActive = 1 then RTRIM(Item) when isActive = 0 then RTRIM(Item) + ' (CLOSED)' end  as Name FROM VW_PITEM where itemid = ?";
                            command_itemCode.CommandText = item_code_sql;
                            command_itemCode.Parameters.AddWithValue("@itemid", itemId);
                            txtItemCode.Text = Convert.ToString(command_itemCode.ExecuteScalar());
                        }
                        catch (Exception ex)
                        {
                            exp.WriteToLog("NewLink.aspx.cs, Page_load Event", ex.ToString());
                        }
                        finally
                        {
                            // The outer finally checks the state again, so closing here does not
                            // cause a second Close call.
                            if (con.State == ConnectionState.Open)
                                con.Close();
                        }
                    }
                    }
                    finally
                    {
                        if (con.State == ConnectionState.Open)
                            con.Close();
                    }
                }

            #endregion
 
        }
        #region Add With children
            /// <summary>
            /// Walks the XML depth-first in document order and adds every node whose Value is not
            /// null. Elements have a null Value and are skipped, while text nodes add their text.
            /// intLevel is only passed down.
            /// </summary>
            void AddWithChildren(System.Xml.XmlNode xnod, int intLevel)
            {
                System.Xml.XmlNode Node;
                if (System.Convert.ToString(xnod.Value) != null)
                {
                    string str1 = System.Convert.ToString(xnod.Value);

                    lbNodes.Items.Add(str1);
                }

                if (xnod.NodeType == System.Xml.XmlNodeType.Element)
                {
                    if (xnod.HasChildNodes)
                    {
                        for (Node = xnod.FirstChild; (Node != null); Node = Node.NextSibling)
                        {
                            AddWithChildren(Node, intLevel + 1);
                        }
                    }
                }
            }
        #endregion

    #endregion

    #region Button Events
    
        protected void btCancel_Click(object sender, EventArgs e)
        {
            // The page closes by writing a script that closes the browser window.
            Close();
        }

        private void Close()
        {
            string strscript = "<SCRIPT language=javascript>window.close();</SCRIPT>";
            Response.Write(strscript);
        }

        protected void btUpdate_Click(object sender, EventArgs e)
        {
            string str = string.Empty;            
            strOldVal = "";
            strNewVal = "";

            // A chosen previous link takes precedence over the item held in hdfItemid.
            string selectedItemId = rblPreviousLink.SelectedValue.ToString();
            if (hdfItemid.Value.ToString() != "" || selectedItemId != "")
            {
                string linkItemId;
                if (selectedItemId != "")
                {
                    linkItemId = selectedItemId;
                }
                else
                {
                    linkItemId = hdfItemid.Value.ToString();
                }
                    // Non-numeric opening stock throws here; nothing in this method catches it.
                    OpeningStock = Convert.ToInt32(txtOpeningStock.Text);
                    // itemName keeps the value Page_Load read and falls back to the textbox only
                    // when that value is an empty string.
                    if (itemName == "")
                    {
                        itemName = txtName.Text;
                    }

                    fromDate = txtFromDate.Text;
                    toDate = txtToDate.Text;
                    
                    // Index 0 (unit) leaves both flags false, index 1 sets only QuantityInCase,
                    // and index 2 sets only UnitFromVolume.
                    if (rbtlQuantityIn.SelectedIndex == 1)
                    {
                        QuantityInCase = true;
                    }
                    else
                    {
                        QuantityInCase = false;
                    }
                    
                    if (rbtlQuantityIn.SelectedIndex == 2)
                    {
                        UnitFromVolume = true;
                    }
                    else
                    {
                        UnitFromVolume=false;
                    }

                    // An empty textbox leaves flag false, so the message is "Please enter
                    // valid...". The pattern allows up to six integer digits and up to four
                    // decimals: "12.5" passes, while "1234567" and "-1" fail. "0" passes the
                    // pattern and then gets the "greater then 0" message.
                    double Conversion = 1;
                    bool flag = false;
                    if (txtDealerEndConv.Text != "")
                    {
                        Regex r = new Regex(@"^(([0-9]\d{0,5}))(\.\d{0,4})?$", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.CultureInvariant);
                        if (r.IsMatch(txtDealerEndConv.Text))
                        {
                            Conversion = double.Parse(txtDealerEndConv.Text);
                            flag = true;
                        }
                        else
                        {
                            flag = false;
                        }
                    }

                    if (Conversion <= 0)
                    {
                        str = "DealerEndConversion must be greater then 0";
                    }
                    else if (!flag)
                    {
                        str = "Please enter valid DealerEndConversion number";
                    }
                    else
                    {
                        //For add line for auditlog
                        WriteToSelsalixAuditLog("Log in into " + tableName + " update");
                        // The two calls differ only in the to-date: ITEMLINK passes "".
                        if (tableName == "ITEMLINK")
                        {
                            str = Update_ItemLink(connectionString, distId, itemCode, itemName, itemBPC, linkItemId, tableName, fromDate, "", OpeningStock, UniqueItemID, itemId, QuantityInCase, UnitFromVolume, Conversion, strLoginId);
                        }
                        
                        if (tableName == "DATEITEMLINK")
                        {
                            str = Update_ItemLink(connectionString, distId, itemCode, itemName, itemBPC, linkItemId, tableName, fromDate, toDate, OpeningStock, UniqueItemID, itemId, QuantityInCase, UnitFromVolume, Conversion, strLoginId);
                        }

                        // The new values are appended to the before text from Page_Load, so each
                        // audit entry holds both states.
                        valuesAfterOperation = valuesBeforeOperation + " Changed to ItemName=" + itemName + ",ItemId=" + linkItemId + ",BPC=" + itemBPC + ",From Date=" + fromDate + ",To Date=" + toDate + ",OpeningStock=" + OpeningStock + ",QuantityInCase=" + QuantityInCase.ToString() + ",UnitFromVolume=" + UnitFromVolume.ToString() + ",DealerEndConversion=" + Conversion.ToString();
                        areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, Userids, valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
              
                    }
            }

            // An empty result from Update_ItemLink is treated as success; any other text is shown
            // as the error.
            if (str == string.Empty)
            {
                // Clicks btnSelectedRecord on the opener page so it reloads, then closes this
                // window.
                Response.Write("<script language='javascript'> {window.opener.document.getElementById('btnSelectedRecord').click();self.window.close();} </script>");
            }
            else
            {
                lblErrorMsg.Text=str;
            }
            
        }
    #endregion
}
