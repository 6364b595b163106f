/*
 * Links a company item code, passed in the query string, to an item in pitem and moves that code's
 * purchase rows along with it, inside a popup window. On the first request, Page_Load looks up the
 * current TargetId in COMPANYITEMLINK. It stores that id and a new-or-existing flag in ViewState,
 * because the page's fields are rebuilt on every request. btUpdate_Click reads both back. For a
 * new link it copies unlinked purchase rows into COMPANYPURCHASES scaled by the chosen item's BPC,
 * sets the link and removes the source rows. For an existing link it rescales and retargets the
 * copied rows from the old item's BPC to the new one. Each path writes inside one ODBC transaction
 * and, on success, refreshes the opener's search and closes the popup.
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
public partial class CompanyItemLink : System.Web.UI.Page
{  
    /// <summary>
    /// Item code from the UniqueItemID query parameter; it is matched against the code column of
    /// COMPANYITEMLINK and the ItemCode of purchase rows.
    /// </summary>
    private string UniqueItemCode = string.Empty; 
    private string strItemName = string.Empty;
    private string strQurey = string.Empty;
    private string strConnstr = string.Empty;
    private string strErpcode = string.Empty;
    private string strItemcode = string.Empty;
    /// <summary>
    /// Multiplier applied to purchase quantities; it stays 1 when the BPC lookup returns nothing,
    /// so scaling then leaves quantities unchanged.
    /// </summary>
    private decimal newItemBpc = new decimal(1);
    private string strnewItemBpc = string.Empty;
    private string strItem = string.Empty;

    DataSet ds = new DataSet();
    /// <summary>
    /// Per-request copy of the new-or-existing flag; the page object is rebuilt on every request,
    /// so the value that survives a postback is ViewState["IsNewParty"].
    /// </summary>
    bool isNewParty = true;
    string strOldTargetIdReturn;
    Export exp = new Export();
    GenClass genObj = new GenClass();
    protected void Page_Load(object sender, EventArgs e)
    {
        // Read on every request, postbacks included, because btUpdate_Click also needs the
        // connection string and these codes; a missing query parameter makes ToString throw here,
        // outside the try.
        strConnstr = ConfigurationSettings.AppSettings["ConnectionString"].ToString();
        UniqueItemCode = Request.QueryString["UniqueItemID"].ToString();
        strItemName = Request.QueryString["ItemName"].ToString();
        strErpcode = Request.QueryString["ERPCODE"].ToString();
        if (IsPostBack == false)
        {
            try
            {
                txtCode.Text = UniqueItemCode.ToString();

                strItem = genObj.getLabelName("ITEM");
                // Drops the last two characters of the configured label for the item word, e.g. a
                // 7-character label keeps its first 5; a label shorter than two characters throws,
                // and the catch below logs it.
                lblItemCode.Text = strItem.Substring(0, strItem.Length - 2) + " Code :";
                lblItemName.Text = strItem.Substring(0, strItem.Length - 2) + " Name :";
                lblItem.Text = strItem;
                lblLinkedItemName.Text = "Linked " + strItem.Substring(0, strItem.Length - 2) + " Name :";

                txtName.Text = strItemName;
                // Current target item id of this code, empty when the code is not linked yet; it
                // decides which of the two paths btUpdate_Click takes.
                strOldTargetIdReturn = genObj.ReturnScaler(strConnstr, "select TargetId from COMPANYITEMLINK where code='" + SqlText(UniqueItemCode) + "'");

                // Kept in ViewState so that, on postback, the existing-link path can rescale from
                // the old item and match the old TargetId.
                ViewState["OldTargetId"] = strOldTargetIdReturn;

                if (!string.IsNullOrEmpty(strOldTargetIdReturn))
                {
                    string OldTargetName = string.Empty;
                    isNewParty = false;
                    ViewState["IsNewParty"] = false;
                    OldTargetName = genObj.ReturnScaler(strConnstr, "select item from pitem where itemid='" + SqlText(strOldTargetIdReturn) + "'");
                    // Shows the current target and preloads hdfItemid with its id, so an unchanged
                    // selection is recognised as the previous item in btUpdate_Click.
                    txtItemCode.Text = OldTargetName;
                    LinkItemName.Text = OldTargetName;
                    hdfItemid.Value = strOldTargetIdReturn;
                }
                else
                {
                    isNewParty = true;
                    // hdfItemid is not filled in this branch, so Update shows the 'for Linking'
                    // message until the hidden field holds an item id.
                    cmbItemName.Visible = false;
                    ViewState["IsNewParty"] = true;
                }
            }
            catch (Exception ex)
            {
                exp.WriteToLog("CompanyItemLink.aspx.cs:In Page_Load() Function", ex.ToString());
            }
        }
    }

    /// <summary>
    /// Saves the link; both paths take the target item id from hdfItemid and only show a message,
    /// writing nothing, when it is empty.
    /// </summary>
    protected void btUpdate_Click(object sender, EventArgs e)
    {
        string itemCode = string.Empty;
        bool sts = true;
        lblErrorMsg.Text = "";
        exp.WriteToLog("CompanyItemLink.aspx.cs:In btUpdate_Click() Function itemCode=", hdfItemid.Value.ToString());
        // The flag is stored only by the first-load pass of Page_Load, so this cast throws if that
        // pass failed before setting it.
        isNewParty = (bool)ViewState["IsNewParty"];
        if (isNewParty)
        {
            if (hdfItemid.Value.ToString() != "")
            {
                itemCode = hdfItemid.Value.ToString();
                sts = true;
                int selcount = 0;

                OdbcConnection con = new OdbcConnection(strConnstr);
                con.Open();
                // The insert, link update and delete below share this transaction, so either all
                // of them take effect or none does.
                OdbcTransaction tn = con.BeginTransaction();

                try
                {
                    // ReturnScaler is given the connection string, not con or tn, so this read is
                    // not part of the transaction.
                    strnewItemBpc = genObj.ReturnScaler(strConnstr, "select BPC from pitem where itemid='" + SqlText(itemCode) + "'");

                    if (!string.IsNullOrEmpty(strnewItemBpc))
                    {
                        newItemBpc = Convert.ToDecimal(strnewItemBpc);
                        // A zero BPC would turn every copied quantity into zero, so it is treated
                        // as 1.
                        if (newItemBpc == 0)
                        {
                            newItemBpc = 1;
                        }
                    }

                    // Copies each unlinked purchase row for this code into COMPANYPURCHASES, with
                    // the distributor found by ERPCode, the TargetId from SupplierLink, the chosen
                    // item id and a rescaled quantity, e.g. PurchaseQuantity 48, BottlePerCase 12,
                    // BPC 24 gives (48/12)*24 = 96, and a BottlePerCase of 0 divides by 1. Rows
                    // that lack a COMPANYITEMLINK row, a distributor or a supplier link are not
                    // copied.
                    strQurey = " INSERT INTO COMPANYPURCHASES " +
                    " SELECT c.DistributorId, a.VoucherNumber, a.VoucherDate, D.TargetId " +
                    " ,?" +
                    ",((PurchaseQuantity/Case " +
                    "   when A.BottlePerCase= 0 then 1 " +
                    "   ELSE A.BottlePerCase end) * ? ), " +
                    "  A.FreeQuantity, A.BillNumber, A.BillDate, A.SupplierCode, A.ItemCode, A.PriceToStockiest, A.ExpiryDate, " +
                    " A.LastEditDate, 0 ";
                    strQurey = strQurey + " FROM UNLINKEDCOMPANYPURCHASES A, COMPANYITEMLINK B, PDistributor C , SupplierLink D" +
                    " WHERE A.ItemCode = B.CODE AND A.ERPCode = C.ERPCode AND D.Code=A.SupplierCode AND D.DistributorId=C.DistributorId AND A.itemcode=? ";
                    exp.WriteToLog("CompanyItemLink.aspx.cs:In btUpdate_Click() Function in  if (isNewParty)  Insert Query= ", strQurey);
                    OdbcCommand Cmd = new OdbcCommand(strQurey, con);
                    // A timeout of 0 means no limit, so a large copy is not cut off.
                    Cmd.CommandTimeout = 0;
                    Cmd.Transaction = tn;
                    // ODBC binds the ? markers by position, not by name, so these three must stay
                    // in the order item id, BPC, code.
                    Cmd.Parameters.AddWithValue("@itemCode", itemCode);
                    Cmd.Parameters.AddWithValue("@bpc", newItemBpc);
                    Cmd.Parameters.AddWithValue("@code", UniqueItemCode);
                    selcount = Cmd.ExecuteNonQuery();
                    exp.WriteToLog("CompanyItemLink.aspx.cs:In btUpdate_Click() Function in  if (isNewParty) noOfRecordAffected by Insert Query= ", selcount.ToString());
                    // The link update and cleanup run only when at least one row was copied;
                    // otherwise the link stays unset and the unlinked rows remain.
                    if (selcount > 0)
                    {
                        strQurey = "Update COMPANYITEMLINK set TargetId=? where code=?";
                        exp.WriteToLog("CompanyItemLink.aspx.cs:In btUpdate_Click() Function in  if (isNewParty)  Update Query= ", strQurey);
                        Cmd = new OdbcCommand(strQurey, con);
                        Cmd.CommandTimeout = 0;
                        Cmd.Transaction = tn;
                        Cmd.Parameters.AddWithValue("@itemCode", itemCode);
                        Cmd.Parameters.AddWithValue("@code", UniqueItemCode);
                        selcount = Cmd.ExecuteNonQuery();

                        // Removes this code's rows from UNLINKEDCOMPANYPURCHASES; the two IN
                        // conditions limit the delete to rows whose ErpCode belongs to a known
                        // distributor and whose code has a link row.
                        strQurey = @"DELETE UNLINKEDCOMPANYPURCHASES FROM UNLINKEDCOMPANYPURCHASES A 
                              WHERE   A.itemcode=?  and  A.ErpCode in( select distinct Erpcode from Pdistributor)  and  A.itemcode in (select distinct code from COMPANYITEMLINK )";

                        exp.WriteToLog("CompanyItemLink.aspx.cs:In btUpdate_Click() Function  in  if (isNewParty)  DeleteQuery= ", strQurey);
                        Cmd = new OdbcCommand(strQurey, con);
                        Cmd.CommandTimeout = 0;
                        Cmd.Transaction = tn;
                        Cmd.Parameters.AddWithValue("@code", UniqueItemCode);
                        selcount = Cmd.ExecuteNonQuery();
                        sts = true;
                    }
                    else
                    {
                        sts = false;
                        lblErrorMsg.Text = "Error while Inserting,Please contact Administrator.";
                    }
                    // Also committed when nothing was inserted; in that case nothing was written
                    // and the error label stays set.
                    tn.Commit();
                    if (sts == true)
                    {
                        // Clicks btSearch in the window that opened this popup, so its list is
                        // refreshed, then closes the popup.
                        Response.Write("<script language='javascript'> {window.opener.document.getElementById('btSearch').click();self.window.close();} </script>");
                    }
                }
                catch (Exception ex)
                {
                    // Undoes any insert, link update or delete already done in this transaction.
                    tn.Rollback();
                    lblErrorMsg.Text = "Error while Linking,Please contact Administrator.";
                    exp.WriteToLog("CompanyItemLink.aspx.cs:In btUpdate_Click() Function :", ex.ToString());
                    exp.WriteToLog("CompanyItemLink.aspx.cs:In btUpdate_Click() Function Query :", strQurey);
                }
                finally
                {
                    // Runs on success and on failure, so the connection is always released.
                    con.Close();
                }
            }
            else
            {
                // lblItem holds the full label set in Page_Load, so the last two characters are
                // trimmed here the same way.
                lblErrorMsg.Text = "Please select " + lblItem.Text.Substring(0, lblItem.Text.Length - 2) + " for Linking";
                return;
            }
        }
        else
        {
            try
            {
                string newName = string.Empty, OldName = string.Empty;
                // Stays 1 when the old item has no BPC, so the division in the update leaves
                // quantities unchanged.
                decimal OldItemBPCString = 1;
                if (hdfItemid.Value.ToString() != "")
                {
                    itemCode = hdfItemid.Value.ToString();
                    strOldTargetIdReturn = (string)ViewState["OldTargetId"];

                    // hdfItemid was preloaded with the old id, so an unchanged choice gets the
                    // 'other than previous' message and nothing is written.
                    if (strOldTargetIdReturn != itemCode)
                    {
                         newName = genObj.ReturnScaler(strConnstr, "select distributorId  from pdistributor where ERPCODE='" + SqlText(strErpcode) + "'");

                        strnewItemBpc = genObj.ReturnScaler(strConnstr, "select BPC from pitem where itemid='" + SqlText(itemCode) + "'");
                        OldName = genObj.ReturnScaler(strConnstr, "select BPC from pitem where itemid='" + SqlText(strOldTargetIdReturn) + "'");
                        if (!string.IsNullOrEmpty(OldName))
                        {
                            OldItemBPCString = Convert.ToDecimal(OldName);
                        }
                        if (!string.IsNullOrEmpty(strnewItemBpc))
                        {
                            newItemBpc = Convert.ToDecimal(strnewItemBpc);
                        }
                        // Rescales each copied row of this code from the old item's BPC to the new
                        // one and moves it to the new item id, e.g. 96 with old BPC 24 and new BPC
                        // 12 gives (96/24)*12 = 48. A zero old BPC makes the division fail, and
                        // the catch below then rolls back.
                        strQurey = " Update  COMPANYPURCHASES " +
                        " set COMPANYPURCHASES.PurchaseQuantity=( (PurchaseQuantity/?) *? ) " + " , "+
                        " ItemId=?"+
                        "   where   ItemId=?"+
                        "  and ItemCode=? ";
                        exp.WriteToLog("CompanyItemLink.aspx.cs:In btUpdate_Click() Function in ELSE if (isNewParty)  Insert Query= ", strQurey);
                        OdbcConnection cn = new OdbcConnection(strConnstr);
                        cn.Open();
                        // Both updates share this transaction, so the quantities and the link move
                        // together or not at all.
                        OdbcTransaction tr = cn.BeginTransaction();
                        try
                        {
                            using (OdbcCommand cmdEG = new OdbcCommand())
                            {
                                cmdEG.CommandText = strQurey;
                                cmdEG.CommandTimeout = 0;
                                cmdEG.Connection = cn;
                                cmdEG.Transaction = tr;
                                cmdEG.Parameters.AddWithValue("@oldBpc", OldItemBPCString);
                                cmdEG.Parameters.AddWithValue("@newBpc", newItemBpc);
                                cmdEG.Parameters.AddWithValue("@itemCode", itemCode);
                                // An empty string is substituted when ViewState held no old id, so
                                // the parameter always has a value.
                                cmdEG.Parameters.AddWithValue("@oldItemId", strOldTargetIdReturn ?? string.Empty);
                                cmdEG.Parameters.AddWithValue("@code", UniqueItemCode);
                                cmdEG.ExecuteNonQuery();

                                // Retargets the link only while it still points to the old item,
                                // which also stops a second click from moving it again.
                                strQurey = "Update COMPANYITEMLINK set TargetId=? where TargetId=? and  code=? ";
                                exp.WriteToLog("CompanyItemLink.aspx.cs:In btUpdate_Click() Function in ELSE if (isNewParty)  Update Query= ", strQurey);
                                cmdEG.CommandText = strQurey;
                                cmdEG.CommandTimeout = 0;
                                cmdEG.Connection = cn;
                                cmdEG.Transaction = tr;
                                // The command is reused, so the five earlier parameters are
                                // cleared; otherwise they would bind by position to this
                                // statement's three markers.
                                cmdEG.Parameters.Clear();
                                cmdEG.Parameters.AddWithValue("@itemCode", itemCode);
                                cmdEG.Parameters.AddWithValue("@oldItemId", strOldTargetIdReturn ?? string.Empty);
                                cmdEG.Parameters.AddWithValue("@code", UniqueItemCode);
                                cmdEG.ExecuteNonQuery();
                            }
                            tr.Commit();
                            Response.Write("<script language='javascript'> {window.opener.document.getElementById('btSearch').click();self.window.close();} </script>");
                        }
                        catch (Exception e1)
                        {
                            tr.Rollback();
                            lblErrorMsg.Text = "Error while Linking,Please contact Administrator.";
                            exp.WriteToLog("CompanyItemLink.aspx.cs:In btUpdate_Click() Function", e1.ToString());
                            exp.WriteToLog("CompanyItemLink.aspx.cs:In btUpdate_Click() Function Query :", strQurey);
                        }
                        finally
                        {
                            cn.Close();
                        }
                    }
                    else
                    {
                        lblErrorMsg.Text = "Please select " + lblItem.Text.Substring(0, lblItem.Text.Length - 2) + " other than previous.";
                    }
                }
                else
                {
                    lblErrorMsg.Text = "Please select " + lblItem.Text.Substring(0, lblItem.Text.Length - 2) + " for Linking";
                }
            }
            catch (Exception ex)
            {
                lblErrorMsg.Text = "Error while Linking,Please contact Administrator.";
                exp.WriteToLog("CompanyItemLink.aspx.cs:In btUpdate_Click() Function else of  if (isNewParty)", ex.ToString());
                exp.WriteToLog("CompanyItemLink.aspx.cs:In btUpdate_Click() Function Query :", strQurey);
            }
        }
    }

    /// <summary>
    /// Closes the popup without saving anything.
    /// </summary>
    public void btCancel_Click(object sender, EventArgs e)
    {
        Close();
    }
    private void Close()
    {
        // The script is written into the response and closes the window once the browser renders
        // it.
        string scriptString = "<SCRIPT language=javascript>window.close();</SCRIPT>";
        Response.Write(scriptString);
    }

    protected void btDelete_Click(object sender, EventArgs e)
    {

    }

    /// <summary>
    /// Doubles every single quote so the value can sit inside a quoted SQL literal, e.g. O'Neil
    /// becomes O''Neil; null is returned as null.
    /// </summary>
    private static string SqlText(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }
}
