/*
 * Edits one item link record in a popup window. The record is read from ITEMLINK or DATEITEMLINK
 * using the numeric UniqueItemID in the query string. Page_Load runs on every request: it checks
 * URL access, reloads the record into fields and a ViewState change table, enables buttons from a
 * per-user role XML file, and on first load also fills the form controls and lookup lists.
 * btUpdate_Click depends on those reloaded fields: it validates the dealer-end conversion, calls
 * Update_ItemLink, writes an audit entry, then refreshes the opener window and closes the popup.
 * The isAccessDenied flag carries the outcome of the access check into the click handler.
 */
using System;
using System.Data.Odbc;
using System.Configuration;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Xml;
using System.Drawing.Printing;
using AjaxControlToolkit;
using System.Data.SqlClient;
using System.Text.RegularExpressions;
public partial class  NewItemLink : System.Web.UI.Page
{
    #region Variables
    /// <summary>
    /// Opening stock loaded from the record. The DATEITEMLINK query selects a literal 0 for it. On
    /// update it is overwritten by parsing txtOpeningStock.
    /// </summary>
    private int OpeningStock;
    private string distId;
    private string itemCode;
    private string itemName;
    /// <summary>
    /// TargetId of the record, meaning the item it is currently linked to. In btUpdate_Click it is
    /// passed to Update_ItemLink next to the newly selected item id.
    /// </summary>
    private string itemId;
    private string itemBPC;
    private string connectionString;
    private string tableName;
    private string fromDate;
    private string toDate;
    private string strItem;
    private string module;
    private string strLoginId;
    private string strOldValue;
    private string strNewValue;
    private string strOldVal;
    private string strNewVal;
    private string strColumnName;
    private string controlName;
    private string UserId;
    /// <summary>
    /// These three values are copied from the loaded record in Page_Load. Nothing in this page
    /// reads them afterwards.
    /// </summary>
    private string IsLinkUpdated;
    private string LastEditDate;
    /// <summary>
    /// Stored flags that decide the default choice in rbtlQuantityIn. btUpdate_Click rebuilds them
    /// from the selected radio index.
    /// </summary>
    private bool QuantityInCase;
    private bool UnitFromVolume;
    /// <summary>
    /// Reader for the remark query. It runs on con1 because dataReader still holds con open at that
    /// point.
    /// </summary>
    OdbcDataReader dataReader1;
    OdbcCommand cmd = null;    
    OdbcDataReader dataReader = null;
    /// <summary>
    /// Parsed from the UniqueItemID query value. It stays 0 only when Page_Load stops early on a
    /// FormatException.
    /// </summary>
    int UniqueItemID = 0;
    OdbcConnection con;
    /// <summary>
    /// Copy of the IsUnitFromVolume setting. When true, a third "In Volume" choice is added to
    /// rbtlQuantityIn.
    /// </summary>
    bool IsUnitFrmVol = false;
    /// <summary>
    /// Set by the access check in Page_Load. The redirect there uses endResponse false, so postback
    /// events still fire, and btUpdate_Click returns at once when this flag is true.
    /// </summary>
    bool isAccessDenied;
    #endregion
    #region Protected Methods
    protected void ucId_Init(object sender, EventArgs e)
    {
        ucId.Redirect();
    }
    #endregion
    #region Private Methods
    /// <summary>
    /// Runs before any button handler on every request, including postbacks. It therefore
    /// repopulates distId, itemCode, itemName and the other record fields that btUpdate_Click uses.
    /// </summary>
    private void Page_Load(object sender, System.EventArgs e)
    {
        try
        {
            #region Url Track Changes
            // Access check. The page is blocked only when it is registered in CONTROLMASTER and
            // the logged-in user has no CONTROLACCESSRIGHTS row for it.
            conUrl = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);
            string url  = HttpContext.Current.Request.Url.AbsolutePath;
            if (System.Data.ConnectionState.Closed == conUrl.State)
            {
                conUrl.Open();
            }
            string sql = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and UserId = ? and CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";
            cm = new OdbcCommand(sql, conUrl);
            cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (String)Session["LoginId"];
            // Every slash is stripped from the path. For example, "/NewItemLink.aspx" becomes
            // "NewItemLink.aspx" and "/app/NewItemLink.aspx" becomes "appNewItemLink.aspx".
            cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = url.Replace("/","");
            cmdUrl = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", conUrl);
            cmdUrl.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = url.Replace("/", "");

            // A null from cm means no rights row matched. A non-null from cmdUrl means the URL is
            // registered. An unregistered URL passes the check.
            if (cm.ExecuteScalar() == null && cmdUrl.ExecuteScalar() != null)
            {
                // Redirects without ending the response, then CompleteRequest skips the rest of
                // the pipeline. The flag and the return are what stop the work in this method.
                Response.Redirect("Menu.aspx", false);
                Context.ApplicationInstance.CompleteRequest();
                isAccessDenied = true;
                conUrl.Close();
                return;
            }
            conUrl.Close();
            #endregion
            exp.WriteToLog("NewItemLink.aspx.cs :Page Load " , "");
        }
        catch (Exception ex)
        {
            // Any failure in the access check, such as a missing session LoginId or a connection
            // error, sends the user to a login page chosen by IsOktaLogin.
            if (IsOktaLogin == true)
            {
                Response.Redirect("DefaultOkta.aspx");
            }
            else
            {
                Response.Redirect("DynamicLogin.html");
            }
            exp.WriteToLog("NewItemLink.aspx.cs :Page Load ", ex.ToString());
        }

        // Change-tracking table. Each row holds a column name, the control that edits it and the
        // value loaded from the record. NewValue starts empty.
        dtMasterInfo.Columns.Add("TableName");
        dtMasterInfo.Columns.Add("ColumnName");
        dtMasterInfo.Columns.Add("GroupId");
        dtMasterInfo.Columns.Add("ControlName");
        dtMasterInfo.Columns.Add("OldValue");
        dtMasterInfo.Columns.Add("NewValue");
        strLoginId = (string)Session["LoginId"];
        
        string isQueryRunning;
        string sql3 = "";
        // While the ISPOSTLINKRUNNING setting reads "TRUE" (case-insensitive), update and delete
        // are disabled and a message is shown.
        sql3 = "select name from dbo.Settings where id='ISPOSTLINKRUNNING'";
        isQueryRunning = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], sql3);
        if (isQueryRunning.ToUpper() == "TRUE")
        {
            this.btUpdate.Enabled = false;
            this.btDelete.Enabled = false;
            errLbl.Text = "Changing Link not allowed, PostLink is Running";
        }
        connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        con = new OdbcConnection();
        con.ConnectionString = connectionString;
        try
        {
            // A non-numeric or empty UniqueItemID throws FormatException. Page_Load then shows the
            // mismatch message and stops before any record, role or form loading.
            UniqueItemID  =Convert.ToInt32(Request.QueryString["UniqueItemID"].ToString());
        }
        catch (FormatException)
        {
            errLbl.Text = "ERPCODE and ItemCode are mismatched.";
            return;
        }
        tableName = Request.QueryString["TableName"];
        Userids = Request.QueryString["uid"];
        // The to-date field is hidden for ITEMLINK, because only DATEITEMLINK rows have a date
        // range.
        if (tableName == "ITEMLINK")
        {
            this.lblToDate.Visible = false;
            this.txtToDate.Visible = false;
        }
        else
        {
            this.lblToDate.Visible = true;
            this.txtToDate.Visible = true;
        }
        module = Request.QueryString["module"];
        // Any module value other than "New" or "Linked" leaves btDelete as the markup set it.
        if (module == "New")
            btDelete.Enabled = false;
        else if (module == "Linked")
            btDelete.Enabled = true;

        aceItemValue.ContextKey = Session["ItemClassificationCriteria"].ToString();
        OdbcConnection con1 = new OdbcConnection();
        con1.ConnectionString = connectionString;

        try
        {
            string strSQL = "";
            con.Open();
            cmd = new OdbcCommand();
            cmd.Connection = con;

            string stritemLinkBulkUpdate;
            // Convert.ToBoolean accepts "True" or "False" in any case. Any other text throws, and
            // the catch below only logs it.
            stritemLinkBulkUpdate = genObj.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], "SELECT Name FROM Settings WHERE Id = 'ItemLink_BulkUpdate'");
            bool result;
            result = Convert.ToBoolean(stritemLinkBulkUpdate);
            // When bulk update is on, the query always reads itemlink, whatever tableName says,
            // and takes raw fromdate and todate values. If bulk update is off and tableName is
            // neither value, strSQL stays empty, the command fails and the error is only logged.
            if (result)
            {
                strSQL = "select itemlink.Distributorid,itemlink.code as itemcode,name as itemname,itemlink.bottlepercase,targetid as itemid, fromdate,todate,itemlink.openingstock,QuantityInCase, UnitFromVolume, DealerEndConversion,IsLinkUpdated,UserId,LastEditDate from itemlink where id=?";
            }
            
            else if (tableName == "ITEMLINK")
            {
                // For ITEMLINK the insert date is shown as the from date. It is formatted as
                // day-abbreviated month-year, for example 05-Mar-2021.
                strSQL ="select itemlink.Distributorid,itemlink.code as itemcode,name as itemname,itemlink.bottlepercase,targetid as itemid,format(itemlink.insertdate,'dd-MMM-yyyy') as fromdate,itemlink.openingstock,QuantityInCase, UnitFromVolume, DealerEndConversion,IsLinkUpdated,UserId,LastEditDate from itemlink where id= ?" ;              
            }
            else if (tableName == "DATEITEMLINK")
            {
                strSQL = "select DATEITEMLINK.Distributorid,DATEITEMLINK.code as itemcode,name as itemname,DATEITEMLINK.bottlepercase,targetid as itemid, format(DATEITEMLINK.fromdate,'dd-MMM-yyyy') as fromdate,format(DATEITEMLINK.todate,'dd-MMM-yyyy') as todate,0 as openingstock, QuantityInCase, UnitFromVolume,DealerEndConversion,IsLinkUpdated,UserId,LastEditDate from DATEITEMLINK where id= ?";                    
            }
                
            cmd = new OdbcCommand(strSQL, con);
            cmd.Parameters.Add(new OdbcParameter("id", OdbcType.VarChar)).Value = UniqueItemID.ToString();
            dataReader = cmd.ExecuteReader();
            // Only the first matching row is used. If no row matches, every record field keeps its
            // default and dtMasterInfo is not saved to ViewState.
            if (dataReader.Read())
            {
                cmd = new OdbcCommand();
                OdbcCommand cmd2 = new OdbcCommand(); 
               
                con1.Open();
                cmd2.Connection = con1;
                // The remark comes from a separate table keyed by the same link id. A missing row
                // leaves strRemark unset.
                cmd2.CommandText = "Select Remarks from ItemLinkRemark where ItemLinkId = '" + UniqueItemID.ToString() + "'";
                dataReader1 = cmd2.ExecuteReader();
                if (dataReader1.Read())
                {
                    strRemark = dataReader1["Remarks"].ToString();
                }
                dataReader1.Close();
                con1.Close();
                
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
                // Throws if OpeningStock is null or non-numeric. The exception is caught below,
                // which leaves the rest of this block unrun.
                OpeningStock = Convert.ToInt32(dataReader["OpeningStock"].ToString());

                UserId = dataReader["UserId"].ToString();
                IsLinkUpdated = dataReader["IsLinkUpdated"].ToString();
                LastEditDate = dataReader["LastEditDate"].ToString();
             
                
                if (!string.IsNullOrEmpty(itemId))
                {
                    dtMasterInfo.Rows.Add("", "TargetId", "", "hdfItemid", itemId, "");
                }
                // Nullable columns are added to dtMasterInfo only when they have a value. Both the
                // case and volume flags point at the same radio list control.
                if (dataReader["QuantityInCase"] != null && dataReader["QuantityInCase"].ToString() != "")
                {
                    // bool.Parse accepts only "True" or "False", ignoring case. This matches how
                    // the reader's boolean columns are turned into text.
                    QuantityInCase = bool.Parse(dataReader["QuantityInCase"].ToString());
                    dtMasterInfo.Rows.Add("", "QuantityInCase", "", "rbtlQuantityIn", QuantityInCase, "");
                }
                if (dataReader["UnitFromVolume"] != null && dataReader["UnitFromVolume"].ToString() != "")
                {
                    UnitFromVolume = bool.Parse(dataReader["UnitFromVolume"].ToString());
                    dtMasterInfo.Rows.Add("", "UnitFromVolume", "", "rbtlQuantityIn", UnitFromVolume, "");
                }

                if (dataReader["DealerEndConversion"] != null && dataReader["DealerEndConversion"].ToString() != "")
                {
                    DealerEndConversion = double.Parse(dataReader["DealerEndConversion"].ToString());
                    dtMasterInfo.Rows.Add("", "DealerEndConversion", "", "txtDealerEndConv", DealerEndConversion, "");
                }

                // The from date is recorded under FromDate for DATEITEMLINK but under InsertDate
                // for ITEMLINK. Opening stock is tracked only for ITEMLINK.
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
                else
                    if (tableName == "ITEMLINK")
                    {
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
                // Kept in ViewState so the original values survive the round trip to the update
                // postback.
                this.ViewState["dtMasterInfo"] = dtMasterInfo;
                // Built before any edit. btUpdate_Click appends the new values to this text to
                // form the audit entry. For ITEMLINK, toDate is null here and adds nothing.
                valuesBeforeOperation = "Before Changes in Itemlink Record with Distributorid=" + distId + ",ItemCode=" + itemCode + ",ItemName=" + itemName + ",ItemId=" + itemId + ",BPC=" + itemBPC + ",From Date=" + fromDate + ",To Date=" + toDate + ",OpeningStock=" + OpeningStock + ",QuantityInCase=" + QuantityInCase.ToString() + ",UnitFromVolume=" + UnitFromVolume.ToString() + ",DealerEndConversion=" + DealerEndConversion.ToString()+ ",Remark=" + strRemark;
            }
         }
         catch (Exception ex)
         {
             exp.WriteToLog("NewItemLink.aspx.cs, Page_load Event", ex.ToString());
         }
         finally
         {
             

             XmlTextReader reader = new XmlTextReader(HttpContext.Current.Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML"));
             reader.WhitespaceHandling = WhitespaceHandling.None;
             // A null resolver stops the reader from fetching external DTDs or entities while
             // loading the file.
             reader.XmlResolver = null;
             XmlDocument doc = new XmlDocument();
             doc.Load(reader);
             reader.Close();
             XmlNode node = doc.DocumentElement;
             AddWithChildren(node, 1);
             // Each right found in the file turns a button on. The role file never turns a button
             // off.
             foreach (ListItem item in lbNodes.Items)
             {
                 switch (item.ToString())
                 {
                     case "ItemLink - Update":
                         // A missing id parameter reads as null, which is not "". So with no id,
                         // Update rights enable the button and Add rights do not; Add applies only
                         // when id is present but empty.
                         if (Request.QueryString["id"] != "")
                             this.btUpdate.Enabled = true;
                         break;
                     case "ItemLink - Delete":
                         this.btDelete.Enabled = true;
                         break;
                     case "ItemLink - Add":
                         if (Request.QueryString["id"] == "")
                             this.btUpdate.Enabled = true;
                         break;
                 }
             }

             
             // Marks the response as already expired and uncacheable, so the popup always fetches
             // fresh record data.
             Response.Buffer = true;
             Response.ExpiresAbsolute = System.DateTime.Now.AddDays(-1d);
             Response.Expires = 0;
             Response.CacheControl = "no-cache";

             
             if (con.State == ConnectionState.Open)
             {
                 con.Close();
             }
             

         }


        
        try
        {
            // Looks up the display name of the logged-in user. loginUserName changes only when a
            // row exists.
            con.Open();
            string sql = "SELECT name FROM USERMASTER WHERE id = ?";
            OdbcCommand cmd12 = new OdbcCommand(sql, con);
            try
            {
                cmd12.Parameters.Add(new OdbcParameter("id", OdbcType.VarChar)).Value = strLoginId;
                object loginNameobj = cmd12.ExecuteScalar();
                if (loginNameobj != null)
                {
                    loginUserName = loginNameobj.ToString();
                }
            }
            finally
            {
                if (cmd12 != null)
                {
                    ((IDisposable)cmd12).Dispose();
                }
            }
            con.Close();
        }
        catch (Exception ex)
        {
            exp.WriteToLog("NewLink.aspx.cs, Page_load Event", ex.ToString());
        }
        finally
        {
            // Controls keep their values through ViewState on postback, so lists and text boxes
            // are filled only on first load.
            if (!IsPostBack)
            {
                // Earlier date-ranged links for the same distributor and code, shown as "name |
                // dd-mm-yyyy | dd-mm-yyyy" using SQL Server style 105. Single quotes in the key
                // values are doubled.
                dSet = link.FillDropDown(connectionString, "DATEITEMLINK", "SELECT TARGETID AS ID, NAME + ' | ' + convert(varchar(10),FROMDATE, 105)  + ' | ' + convert(varchar(10),TODATE, 105) as Details FROM DATEITEMLINK WHERE DISTRIBUTORID='" + (distId ?? "").Replace("'", "''") + "' AND CODE='" + (itemCode ?? "").Replace("'", "''") + "'");
                rblPreviousLink.DataSource = dSet;
                rblPreviousLink.DataTextField = "Details";
                rblPreviousLink.DataValueField = "ID";
                rblPreviousLink.DataBind();


                string strSQL2;
                strSQL2 = "select name from Settings where Id = 'IsUnitFromVolume'";
                OdbcCommand cmd2 = new OdbcCommand();
                con.Open();
                try
                {
                cmd2.Connection = con;
                cmd2.CommandText = strSQL2;
                // Throws if the setting row is missing or not "True" or "False". The error goes
                // unhandled after the finally closes the connection.
                IsUnitFrmVol = bool.Parse(cmd2.ExecuteScalar().ToString());

                // Index 0 means unit, 1 means case and 2 means volume. btUpdate_Click maps these
                // same indexes back to QuantityInCase and UnitFromVolume.
                rbtlQuantityIn.Items.Insert(0, "In Unit");
                rbtlQuantityIn.Items.Insert(1, "In Case");
                if (IsUnitFrmVol)
                {
                    rbtlQuantityIn.Items.Insert(2, "In Volume");
                }
                strItem = genObj.getLabelName("ITEM");
                // Drops the last two characters of the configured ITEM label. For example, a
                // 7-character label keeps its first 5 characters. A label shorter than 2
                // characters throws.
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
                string strSQL1;
                strSQL1 = "select UnitFromVolume from PDistributor where distributorid = ?";
                OdbcCommand command1 = new OdbcCommand(strSQL1, con);
                command1.Parameters.Add(new OdbcParameter("distributorid", OdbcType.VarChar)).Value = distId;
                Object returnValue = command1.ExecuteScalar();
                // A missing PDistributor row counts as false here. The UPC flag below has no such
                // guard.
                bool _UnitFromVolume = (returnValue != null && bool.Parse(returnValue.ToString()));
               
                //UPCFromTextFile
                strSQL1 = "select UPCFromTextFile from PDistributor where distributorid = ?";
                command1 = new OdbcCommand(strSQL1, con);
                command1.Parameters.Add(new OdbcParameter("distributorid", OdbcType.VarChar)).Value = distId;
                bool _UPCFromTextFile = bool.Parse(command1.ExecuteScalar().ToString());
                // The later assignments win. The order is distributor volume flag (2), then
                // distributor UPC flag (1), then record case flag (1), then record volume flag
                // (2). For example, a UPC distributor with a volume record ends at index 2 with
                // the list disabled.
                rbtlQuantityIn.SelectedIndex = 0;
                if (_UnitFromVolume)
                {
                    rbtlQuantityIn.Enabled = false;
                    rbtlQuantityIn.SelectedIndex = 2;
                }
                if (_UPCFromTextFile)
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
                DataSet dt = link.FillDropDown(connectionString, "ItemMaster", "select ItemId id,Item name from PItem order by name");
                cmbItemName.DataSource = dt.Tables["ItemMaster"];
                cmbItemName.DataTextField = "Name";
                cmbItemName.DataValueField = "id";
                cmbItemName.DataBind();
                // Puts a "Select …" prompt at index 0 ahead of the bound items, using the same
                // trimmed label.
                cmbItemName.Items.Insert(0, "Select "+strItem.Substring(0,strItem.Length - 2));
                // Shows the linked item's name, marked " (CLOSED)" when it is inactive. It also
                // seeds hdfItemid so an update without a new choice keeps the current item.
                if (itemId != null && itemId != "")
                {
                    cmbItemName.SelectedValue = itemId;
                    hdfItemid.Value = itemId;
                    cmd = new OdbcCommand();
                    cmd.Connection = con;
                    try
                    {
                        string strSQLn = "SELECT DISTINCT CASE WHEN isActive = 1 then RTRIM(Item) when isActive = 0 then RTRIM(Item) + ' (CLOSED)' end  as Name FROM VW_PITEM where itemid = ?";
                        cmd = new OdbcCommand(strSQLn, con);
                        cmd.Parameters.Add(new OdbcParameter("itemid", OdbcType.VarChar)).Value = itemId;
                        cmd.CommandText = strSQLn;
                        txtItemCode.Text = Convert.ToString(cmd.ExecuteScalar());
                    }
                    catch (Exception e1)
                    {
                        exp.WriteToLog("NewItemLink.aspx.cs, Page_load Event", e1.ToString());
                    }
                    finally
                    {
                        if (con.State == ConnectionState.Open)
                        {
                            con.Close();
                        }
                    }
                }
                }
                finally
                {
                    if (con.State == ConnectionState.Open)
                    {
                        con.Close();
                    }
                }
            }
        }
    }
    /// <summary>
    /// Walks the XML tree depth-first and adds each node's Value to lbNodes. Element nodes have a
    /// null Value, so only text-bearing nodes such as text nodes are listed. Recursion goes into
    /// elements only, and attributes are not child nodes, so they are never visited.
    /// </summary>
    private void AddWithChildren(XmlNode xnod, int intLevel)
    {
        string s = xnod.Value;
        if (s != null)
        {
            s = s.ToString();
            this.lbNodes.Items.Add(s);
        }
        if (xnod.NodeType == XmlNodeType.Element)
        {
            if (xnod.HasChildNodes)
            {
                XmlNode curNode = xnod.FirstChild;
                while (curNode != null)
                {
                    AddWithChildren(curNode, intLevel + 1);
                    curNode = curNode.NextSibling;
                }
            }
        }
    }
    #endregion
    #region Events
    private void btCancel_Click(object sender, System.EventArgs e)
    {
        this.Close();
    }
    /// <summary>
    /// Closes the popup by writing a script into the response instead of redirecting.
    /// </summary>
    private void Close()
    {
        string strScript;
        strScript = "<SCRIPT language=javascript>window.close();</SCRIPT>";
        Response.Write(strScript);
    }
    /// <summary>
    /// Runs after Page_Load has reloaded the record fields. On success it fires a button in the
    /// opener window and closes this popup. Otherwise it shows the error text in lblErrorMsg.
    /// </summary>
    private void btUpdate_Click(object sender, System.EventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        strOldVal = "";
        strNewVal = "";
        string result = string.Empty;
        string PageName = Request.QueryString["PageName"];
        // A choice in the previous-links list takes priority over the item held in hdfItemid. If
        // neither has a value, nothing is saved, result stays empty and the window closes as if
        // the update succeeded.
        string _PreviousLinkId = rblPreviousLink.SelectedValue.ToString();
        if ((hdfItemid.Value.ToString() != "") || (_PreviousLinkId != ""))
        {

            string selectedItemId;
            if (_PreviousLinkId != "")
            {
                selectedItemId = _PreviousLinkId;
            }
            else
            {
                selectedItemId = hdfItemid.Value.ToString();
            }

            // Throws on empty or non-numeric text. Nothing in this handler catches it.
            OpeningStock = Convert.ToInt32(txtOpeningStock.Text);
            // Falls back to the code box only when the reloaded record had an empty name.
            if (itemName == "")
            {
                itemName = txtName.Text;
            }
            fromDate = txtFromDate.Text;
            toDate = txtToDate.Text;
            // Index 1 means case and index 2 means volume. Any other index, including unit, clears
            // both flags.
            if (rbtlQuantityIn.SelectedIndex == 1)
                QuantityInCase = true;
            else
                QuantityInCase = false;
            if (rbtlQuantityIn.SelectedIndex == 2)
                UnitFromVolume = true;
            else
                UnitFromVolume = false;

            // Defaults to 1, but an empty box also leaves isCheckDealerConv false. So an empty box
            // is rejected as "not valid" rather than saved as 1.
            double _DealerEndConversion = 1;
            bool isCheckDealerConv = false;
            if (txtDealerEndConv.Text != "")
            {
                // Accepts 1 to 6 digits, optionally followed by a dot and up to 4 digits. "12.5"
                // and "5." match. "1234567" and "0.12345" do not.
                Regex rxCheckDealerConv = new Regex(@"^(([0-9]\d{0,5}))(\.\d{0,4})?$", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.CultureInvariant);
                if (rxCheckDealerConv.IsMatch(txtDealerEndConv.Text))
                {

                    _DealerEndConversion = double.Parse(txtDealerEndConv.Text);

                    isCheckDealerConv = true;
                }
                else
                {

                    isCheckDealerConv = false;

                }
            }



            // Values that pass the pattern can still be 0. For example, "0" or "0.0" parse to 0
            // and get the "greater than 0" message.
            if (_DealerEndConversion <= 0)
            {
                result = "DealerEndConversion must be greater then 0";
            }
            else if (!isCheckDealerConv)
            {
                result = "Please enter valid DealerEndConversion number";
            }
            else
            {
                WriteToSelsalixAuditLog("Log in into " + tableName + " update");
                // ITEMLINK gets an empty to-date argument. For any other table name no update runs
                // and result stays empty.
                if (tableName == "ITEMLINK")
                {
                    result = Update_ItemLink(connectionString, distId, itemCode, itemName, itemBPC, selectedItemId, tableName, fromDate, "", OpeningStock, UniqueItemID, itemId, QuantityInCase, UnitFromVolume, _DealerEndConversion, strLoginId);
                }
                if (tableName == "DATEITEMLINK")
                {
                    result = Update_ItemLink(connectionString, distId, itemCode, itemName, itemBPC, selectedItemId, tableName, fromDate, toDate, OpeningStock, UniqueItemID, itemId, QuantityInCase, UnitFromVolume, _DealerEndConversion, strLoginId);
                }
                // The audit entry logs the validated _DealerEndConversion value being saved.
                valuesAfterOperation = valuesBeforeOperation + " Changed to ItemName=" + itemName + ",ItemId=" + selectedItemId + ",BPC=" + itemBPC + ",From Date=" + fromDate + ",To Date=" + toDate + ",OpeningStock=" + OpeningStock + ",QuantityInCase=" + QuantityInCase.ToString() + ",UnitFromVolume=" + UnitFromVolume.ToString() + ",DealerEndConversion=" + _DealerEndConversion.ToString();
                // The audit entry is written whether or not Update_ItemLink returned an error.
                areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, strLoginId, valuesAfterOperation, System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
            }
        }
        // An empty result means success. The opener's refresh button depends on the calling page:
        // btnGo for DistMasterMapping.aspx and btnSelectedRecord otherwise.
        if (result == string.Empty)
        {

            if (PageName == "DistMasterMapping.aspx")
            {
                Response.Write("<script language='javascript'> {window.opener.document.getElementById('btnGo').click();self.window.close();} </script>");
            }
            else
            {
                Response.Write("<script language='javascript'> {window.opener.document.getElementById('btnSelectedRecord').click();self.window.close();} </script>");
            }

        }
        else
        {
            lblErrorMsg.Text = result;
        }
    }
    #endregion
    /// <summary>
    /// Used only by the URL access check at the start of Page_Load.
    /// </summary>
    OdbcCommand cm;
    OdbcCommand cmdUrl;
    OdbcConnection conUrl;
}
