/*
 * Backs a page that edits one item link row from ITEMLINK or DATEITEMLINK, chosen by the TableName
 * query value. Page_Load reads the row by UniqueItemID on every request and keeps its values in
 * page fields. It also records those values as old-value rows in dtMasterInfo, kept in ViewState,
 * and as a before-change text. On the first request only, it fills the form, the previous-link
 * list, the quantity options and the item list. btUpdate_Click reads the form, calls
 * Update_ItemLink and appends an after-change text to the audit log. It then either refreshes the
 * opener and closes the window or shows the returned message, and it relies on Page_Load having
 * reloaded the fields on that same postback.
 */
using System;

using System.Configuration;

using System.Data;

using System.Web;

using System.Web.UI;



using System.Data.Odbc;

public partial class NewItemLink : System.Web.UI.Page
{

    /// <summary>
    /// Loaded from the row in Page_Load, then overwritten from txtOpeningStock by btUpdate_Click
    /// before the update.
    /// </summary>
    int OpeningStock;
    string distId;
    string itemCode;
    string itemName;
    /// <summary>
    /// The link's current target as loaded; btUpdate_Click passes it as the old item id, while a
    /// local variable of the same name holds the new target.
    /// </summary>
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
    /// <summary>
    /// Taken from the row when its columns have values, and recomputed on update from
    /// rbtlQuantityIn: index 1 sets QuantityInCase, index 2 sets UnitFromVolume.
    /// </summary>
    bool QuantityInCase, UnitFromVolume;
    OdbcDataReader dataReader1;
    OdbcCommand cmd;
    OdbcDataReader dataReader;
    int UniqueItemID;
    /// <summary>
    /// Opened and closed several times within one Page_Load, so every use checks or sets its state.
    /// </summary>
    OdbcConnection con;
    /// <summary>
    /// Settings flag that decides whether the third option, In Volume, is offered.
    /// </summary>
    bool IsUnitFrmVol;
    protected void Page_Load(object sender, EventArgs e)
    {
        // Each row holds a column name, the control that shows it and its loaded value, while
        // TableName, GroupId and NewValue stay empty.
        dtMasterInfo.Columns.Add("TableName");
        dtMasterInfo.Columns.Add("ColumnName");
        dtMasterInfo.Columns.Add("GroupId");
        dtMasterInfo.Columns.Add("ControlName");
        dtMasterInfo.Columns.Add("OldValue");
        dtMasterInfo.Columns.Add("NewValue");
        
        strLoginId = (string)Session["LoginId"];
        string PIsPostLinkRunning = "";
        String ISPOSTLINKRUNNING = "select name from dbo.Settings where id='ISPOSTLINKRUNNING'";
        PIsPostLinkRunning = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], ISPOSTLINKRUNNING);
        // Any letter case of TRUE disables update and delete and shows the reason.
        if (PIsPostLinkRunning.ToUpper() == "TRUE")
        {
            btUpdate.Enabled = false;
            btDelete.Enabled = false;
            errLbl.Text = "Changing Link not allowed, PostLink is Running";
        }
        connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        // A second connection is needed because con stays busy with the open dataReader while the
        // remark is read.
        OdbcConnection connection = new OdbcConnection();
        connection.ConnectionString = connectionString;
        con = new OdbcConnection();
        con.ConnectionString = connectionString;

        // This sits outside the try block, so a missing or non-numeric UniqueItemID throws before
        // any query runs.
        UniqueItemID = Convert.ToInt32(Request.QueryString["UniqueItemID"].ToString());
       
        tableName = Request.QueryString["TableName"];
        Userids = strLoginId;
        // ITEMLINK rows carry no end date, so the To Date input is hidden for them.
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
        // This runs after the PostLink check, so module Linked enables btDelete again even if that
        // check disabled it.
        if (module == "New")
        {
            btDelete.Enabled = false;
        }
        else if (module == "Linked")
        {
            btDelete.Enabled = true;
        }
        aceCname.ContextKey = Session["ItemClassificationCriteria"].ToString();

        try
        {
           
                con.Open();
                cmd = new OdbcCommand();
                cmd.Connection = con;
                
                // If tableName is neither value, CommandText stays empty and ExecuteReader throws,
                // which the catch below logs.
                if (tableName == "ITEMLINK")
                {
                    // Style 106 returns the date as text; ITEMLINK's insertdate serves as its from
                    // date, and the DATEITEMLINK query fixes openingstock at 0.
                    cmd.CommandText = "select itemlink.Distributorid,itemlink.code as itemcode,name as itemname,itemlink.bottlepercase,targetid as itemid, convert(char(11),itemlink.insertdate,106) as fromdate,itemlink.openingstock,QuantityInCase, UnitFromVolume, DealerEndConversion,IsLinkUpdated,UserId,LastEditDate from itemlink where id='" + UniqueItemID.ToString() + "'";
                }
                if (tableName == "DATEITEMLINK")
                {
                    cmd.CommandText = "select DATEITEMLINK.Distributorid,DATEITEMLINK.code as itemcode,name as itemname,DATEITEMLINK.bottlepercase,targetid as itemid, convert(char(11),DATEITEMLINK.fromdate,106) as fromdate,convert(char(11),DATEITEMLINK.todate,106) as todate,0 as openingstock, QuantityInCase, UnitFromVolume,DealerEndConversion,IsLinkUpdated,UserId,LastEditDate from DATEITEMLINK where id='" + UniqueItemID.ToString() + "'";
                }
                
                 
                    dataReader = cmd.ExecuteReader();
                    // Only the first row is read; if there is none, the fields keep their defaults
                    // and no old-value rows are added.
                    if (dataReader.Read())
                    {
                        cmd = new OdbcCommand();
                        OdbcCommand cmd1=new OdbcCommand();
                        connection.Open();
                        cmd1.Connection = connection;
                        cmd1.CommandText = "Select Remarks from ItemLinkRemark where ItemLinkId = '" + UniqueItemID.ToString() + "'";
                        dataReader1 = cmd1.ExecuteReader();
                        if (dataReader1.Read())
                        {
                            strRemark = dataReader1["Remarks"].ToString();
                        }
                        dataReader1.Close();
                        connection.Close();
                        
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
                        OpeningStock = Convert.ToInt32(dataReader["OpeningStock"].ToString());

                        UserId = dataReader["UserId"].ToString();
                        IsLinkUpdated = dataReader["IsLinkUpdated"].ToString();
                        LastEditDate = dataReader["LastEditDate"].ToString();
                        
                        // A DBNull column gives an empty string from ToString, so each check below
                        // adds a row only for values that are present.
                        if (!string.IsNullOrEmpty(itemId))
                        {
                            dtMasterInfo.Rows.Add("", "TargetId", "", "hdfItemid",  itemId, "");
                        }
                        if (dataReader["QuantityInCase"] != null && dataReader["QuantityInCase"].ToString() != "")
                        {
                            // For example, a stored true reads as "True", which bool.Parse turns
                            // into true, and the row becomes ("", "QuantityInCase", "",
                            // "rbtlQuantityIn", True, "").
                            this.QuantityInCase = bool.Parse(dataReader["QuantityInCase"].ToString());
                            dtMasterInfo.Rows.Add("", "QuantityInCase", "", "rbtlQuantityIn", this.QuantityInCase, "");
                        }

                        if (dataReader["UnitFromVolume"] != null && dataReader["UnitFromVolume"].ToString() != "")
                        {
                            this.UnitFromVolume = bool.Parse(dataReader["UnitFromVolume"].ToString());
                            dtMasterInfo.Rows.Add("", "UnitFromVolume", "", "rbtlQuantityIn", this.UnitFromVolume, "");
                        }

                        if (dataReader["DealerEndConversion"] != null && dataReader["DealerEndConversion"].ToString() != "")
                        {
                            this.DealerEndConversion = double.Parse(dataReader["DealerEndConversion"].ToString());
                            dtMasterInfo.Rows.Add("", "DealerEndConversion", "", "txtDealerEndConv", this.DealerEndConversion, "");
                        }
                        if(tableName == "DATEITEMLINK")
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
                        else if(tableName == "ITEMLINK")
                        {
                            if (!string.IsNullOrEmpty(fromDate))
                            {
                                dtMasterInfo.Rows.Add("", "InsertDate", "", "txtFromDate", fromDate, "");
                            }
                            // Added for every ITEMLINK row, even when the stock is 0.
                            dtMasterInfo.Rows.Add("", "OpeningStock", "", "txtOpeningStock", OpeningStock, "");
                        }
                        if (!string.IsNullOrEmpty(strRemark))
                        {
                            dtMasterInfo.Rows.Add("", "Remark", "", "txtRemark", strRemark, "");
                        }

                        // Kept in ViewState so the loaded values survive into the postback.
                        ViewState["dtMasterInfo"] = dtMasterInfo;
                        
                        // Rebuilt on every request; btUpdate_Click uses it as the prefix of the
                        // after-change text. For ITEMLINK, toDate is still null and adds nothing.
                        valuesBeforeOperation = "Before Changes in Itemlink Record with Distributorid=" + distId + ",ItemCode=" + itemCode + ",ItemName=" + itemName + ",ItemId=" + itemId + ",BPC=" + itemBPC + ",From Date=" + fromDate + ",To Date=" + toDate + ",OpeningStock=" + OpeningStock + ",QuantityInCase=" + QuantityInCase.ToString() + ",UnitFromVolume=" + UnitFromVolume.ToString() + ",DealerEndConversion=" + DealerEndConversion.ToString() + ",Remark="+strRemark;
                    }
             
        }
        catch (Exception ex)
        {
            exp.WriteToLog("NewLink.aspx.cs, Page_load Event", ex.ToString());

        }
        finally
        {
          
            // Closing con also ends the reader that is still open on it.
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
        }



        // The form is filled only on the first request, so on postback the inputs keep what the
        // user typed.
        if (!IsPostBack)
        {
            DataSet previousLinks = new DataSet();
            // Lists every dated link for the same distributor and code, with the dates in style
            // 105; Fill opens the closed con and closes it again.
            using (OdbcCommand cmdPrevious = new OdbcCommand("SELECT TARGETID AS ID, NAME + ' | ' + convert(varchar(10),FROMDATE, 105)  + ' | ' + convert(varchar(10),TODATE, 105) as Details FROM DATEITEMLINK WHERE DISTRIBUTORID=? AND CODE=?", con))
            {
                cmdPrevious.Parameters.AddWithValue("@distributorid", distId ?? "");
                cmdPrevious.Parameters.AddWithValue("@code", itemCode ?? "");
                using (OdbcDataAdapter previousAdapter = new OdbcDataAdapter(cmdPrevious))
                {
                    previousAdapter.Fill(previousLinks, "DATEITEMLINK");
                }
            }
            dSet = previousLinks;
            rblPreviousLink.DataSource = dSet;
            rblPreviousLink.DataTextField = "Details";
            // The value is the period's target id, which btUpdate_Click prefers over hdfItemid
            // when one is selected.
            rblPreviousLink.DataValueField = "ID";
            rblPreviousLink.DataBind();

            String IsUnitFrmVolSql = "select name from Settings where Id = 'IsUnitFromVolume'";
            OdbcCommand cmdISUnit = new OdbcCommand();
            con.Open();
            try
            {
            cmdISUnit.Connection = con;
            cmdISUnit.CommandText = IsUnitFrmVolSql;
            // bool.Parse throws unless the setting is true or false; this try has only a finally,
            // so the exception leaves the page.
            IsUnitFrmVol  = bool.Parse(cmdISUnit.ExecuteScalar().ToString()); 

            // The positions 0 (unit), 1 (case) and 2 (volume) are the indexes that btUpdate_Click
            // maps to the flags.
            rbtlQuantityIn.Items.Insert(0, "In Unit");
            rbtlQuantityIn.Items.Insert(1, "In Case");
            if (IsUnitFrmVol)
            {
                rbtlQuantityIn.Items.Insert(2, "In Volume");
            }
         
            strItem = genObj.getLabelName("ITEM");
            // Drops the last two characters of the ITEM label before adding " Code :"; a label
            // shorter than two characters makes Substring throw.
            lblItemCode.Text = strItem.Substring(0, strItem.Length - 2) + " Code :";
            lblItemName.Text = strItem.Substring(0, strItem.Length - 2) + " Name :";
            lblItem.Text = strItem;
            
            // dsitid,itemcode,item,bottlepercase,targetid,fromdate,opening stock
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
            string IsUnitFromvolumeSQL = "select UnitFromVolume from PDistributor where distributorid = ?";
            OdbcCommand cmd2 = new OdbcCommand();
            cmd2.Connection = con;
            cmd2.CommandText = IsUnitFromvolumeSQL;
            cmd2.Parameters.AddWithValue("@distributorid", distId);
            bool IsUnitFromVolume = bool.Parse(cmd2.ExecuteScalar().ToString());

            string IsUPCFromTextFile = "select UPCFromTextFile from PDistributor where distributorid = ?";
            OdbcCommand cmd3 = new OdbcCommand();
            cmd3.Connection = con;
            cmd3.CommandText = IsUPCFromTextFile;
            cmd3.Parameters.AddWithValue("@distributorid", distId);
            bool IsUPCFromTextfile = bool.Parse(cmd3.ExecuteScalar().ToString()); 

            // Later assignments win. For example, a by-volume distributor sets index 2 and locks
            // the list, but if the row has QuantityInCase true, index 1 ends selected.
            rbtlQuantityIn.SelectedIndex = 0;

            if (IsUnitFromVolume)
            {
                rbtlQuantityIn.Enabled = false;
                rbtlQuantityIn.SelectedIndex = 2;
            }

            if (IsUPCFromTextfile)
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
            DataSet itemSet;
            // The prompt inserted at position 0 keeps the real items at the indexes that follow
            // it.
            itemSet = link.FillDropDown(connectionString, "ItemMaster", "select ItemId id,Item name from PItem order by name");
            cmbItemName.DataSource = itemSet.Tables["ItemMaster"];
            cmbItemName.DataTextField = "Name";
            cmbItemName.DataValueField = "id";
            cmbItemName.DataBind();
            cmbItemName.Items.Insert(0, "Select " + strItem.Substring(0, strItem.Length - 2));
            if (itemId != null && itemId != "")
            {
                cmbItemName.SelectedValue = itemId;
                hdfItemid.Value = itemId;
                OdbcCommand cmd4 = new OdbcCommand();
                cmd4.Connection = con;
                try
                {
                    // Inactive items get " (CLOSED)" appended, so the text box shows the target's
                    // status.
                    string itemCodeNew = "SELECT DISTINCT CASE WHEN isActive = 1 then RTRIM(Item) when isActive = 0 then RTRIM(Item) + ' (CLOSED)' end  as Name FROM VW_PITEM where itemid = ?";
                    cmd4.CommandText = itemCodeNew;
                    cmd4.Parameters.AddWithValue("@itemid", itemId);
                    txtItemCode.Text = Convert.ToString(cmd4.ExecuteScalar());
                 }
                catch (Exception ex)
                {
                    exp.WriteToLog("NewLink.aspx.cs, Page_load Event", ex.ToString());

                }
                finally
                {

                    // This inner finally closes con, so the outer finally finds it already closed
                    // after this query.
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
    protected void btCancel_Click(object sender, EventArgs e)
    {

        Close();
    }
    void Close()
    {
        // The script is written ahead of the page output and closes the browser window.
        string strScript = "<SCRIPT language=javascript>window.close();</SCRIPT>";
        Response.Write(strScript);
    }
    protected void btUpdate_Click(object sender, EventArgs e)
    {
      
        strOldVal = "";
        strNewVal = "";
        string isMappedTimeJourneyTable = String.Empty;
        // A selected previous link takes precedence. For example, with target X selected and
        // hdfItemid Y, the link is pointed at X.
        string previousLinkId = rblPreviousLink.SelectedValue.ToString();
        // When neither is set, nothing is updated, and the empty result still reaches the close
        // script below.
        if (hdfItemid.Value.ToString() != "" || previousLinkId != "")
        {
            string itemId;
            if (previousLinkId != "")
            {
                itemId = previousLinkId;
            }
            else
            {
                itemId = hdfItemid.Value.ToString();
            }
            // On failure TryParse leaves OpeningStock at 0, and the method returns with only the
            // message shown.
            if (!int.TryParse(txtOpeningStock.Text, out OpeningStock))
            {
                lblErrorMsg.Text = "Please enter valid OpeningStock number";
                return;
            }
            if (itemName == "")
            {
                itemName = txtName.Text; 
            }
            fromDate = txtFromDate.Text;
            toDate = txtToDate.Text;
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
                UnitFromVolume = false;
            }

            // Defaults to 1 when the box is empty; text that is not a number makes double.Parse
            // throw.
            double dealerEndCte=1;
            if (txtDealerEndConv.Text != "")
            {
                dealerEndCte = double.Parse(txtDealerEndConv.Text);
            }
            // Logged before the update, whether or not the update succeeds.
            WriteToSelsalixAuditLog("Log in into " + tableName + " update");
            if (tableName == "ITEMLINK")
            {
                // ITEMLINK passes an empty to date; this.itemId is the old target, and the local
                // itemId is the new one.
                isMappedTimeJourneyTable= Update_ItemLink(connectionString, distId, itemCode, itemName, itemBPC, itemId, tableName, fromDate, "", OpeningStock, UniqueItemID,this.itemId, QuantityInCase, UnitFromVolume, dealerEndCte, strLoginId);
            }
            if (tableName == "DATEITEMLINK")
            {
                isMappedTimeJourneyTable = Update_ItemLink(connectionString, distId, itemCode, itemName, itemBPC, itemId, tableName, fromDate, toDate, OpeningStock, UniqueItemID, this.itemId, QuantityInCase, UnitFromVolume, dealerEndCte, strLoginId);
            }

            // Built and logged even when Update_ItemLink returned a message instead of an empty
            // string.
            valuesAfterOperation = valuesBeforeOperation + " Changed to ItemName=" + itemName + ",ItemId=" + itemId + ",BPC=" + itemBPC + ",From Date=" + fromDate + ",To Date=" + toDate + ",OpeningStock=" + OpeningStock + ",QuantityInCase=" + QuantityInCase.ToString() + ",UnitFromVolume=" + UnitFromVolume.ToString() + ",DealerEndConversion=" + dealerEndCte.ToString();
            areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, strLoginId, valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
        }
        
        // An empty result clicks btnSelectedRecord in the opener and closes this window; otherwise
        // the message is shown and the window stays open.
        if (isMappedTimeJourneyTable == string.Empty)
            Response.Write("<script language='javascript'> {window.opener.document.getElementById('btnSelectedRecord').click();self.window.close();} </script>");
        else
            lblErrorMsg.Text = isMappedTimeJourneyTable;

       
    }
}
