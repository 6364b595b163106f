/*
 * Links one unlinked company item code, passed in the query string, to a target item in pitem, and
 * moves that code's purchase rows to match. Page_Load reads the query string on every request. On
 * first load it looks up the current TargetId in COMPANYITEMLINK and keeps it, with a
 * new-or-existing flag, in ViewState, because page fields are rebuilt on each request.
 * btUpdate_Click reads that state back and then takes one of two paths. A new link copies
 * UNLINKEDCOMPANYPURCHASES rows into COMPANYPURCHASES scaled to the target's BPC, sets TargetId
 * and deletes the copied rows, all in one transaction. An existing link rescales COMPANYPURCHASES
 * from the old BPC to the new one and repoints the link. After a commit, a script refreshes the
 * opener window and closes this popup.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Data.Odbc;
using AjaxControlToolkit;
using System.Data;
using System.Configuration;

public class CompanyItemLink : System.Web.UI.Page
{
    private string UniqueItemCode = String.Empty;
    private string strItemName = String.Empty;
    private string strQurey = String.Empty;
    private string strConnstr = String.Empty;
    private string strErpcode = String.Empty;
    private string strItemcode = String.Empty;
    /// <summary>
    /// Target item id already linked to this code, or empty when there is none; btUpdate_Click
    /// reloads it from ViewState["OldTargetId"].
    /// </summary>
    private string strOldTargetIdReturn;
    /// <summary>
    /// Multiplier for converted quantities; it stays 1 when the target has no BPC value, and a zero
    /// BPC is also replaced by 1.
    /// </summary>
    private decimal newItemBpc = 1;
    private string strnewItemBpc = String.Empty;
    private string strItem = String.Empty;
    private DataSet ds = new DataSet();
    /// <summary>
    /// Only meaningful within one request; ViewState["IsNewParty"] carries the real value from
    /// first load to the Update postback.
    /// </summary>
    private bool isNewParty = true;
    private Export exp = new Export();
    private GenClass genObj = new GenClass();

    protected HtmlHead Head1;
    protected ScriptManager ScriptManager1;
    protected Label errLbl;
    protected Label lblItemCode;
    protected Label txtCode;
    protected Label lblItemName;
    protected Label txtName;
    protected Label lblItem;
    protected TextBox txtItemCode;
    protected AutoCompleteExtender aceCname;
    /// <summary>
    /// Holds the chosen target item id; for an existing link Page_Load presets it to the current
    /// target.
    /// </summary>
    protected HiddenField hdfItemid;
    protected TextBoxWatermarkExtender TextBoxWatermarkExtender1;
    protected DropDownList cmbItemName;
    protected Label lblLinkedItemName;
    protected Label LinkItemName;
    protected Label lblErrorMsg;
    protected Button btUpdate;
    protected Button btCancel;
    protected HtmlForm Form1;

    protected void Page_Load(object sender, EventArgs e)
    {
        // These values are read on every request, postbacks included, because btUpdate_Click needs
        // UniqueItemCode; a missing query-string key makes ToString throw before any handler runs.
        strConnstr = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"].ToString();
        UniqueItemCode = Request.QueryString["UniqueItemID"].ToString();
        strItemName = Request.QueryString["ItemName"].ToString();
        strErpcode = Request.QueryString["ERPCODE"].ToString();
        if (!IsPostBack)
        {
            try
            {
                //Indication on screen that which textbox is linked.
                txtCode.Text = UniqueItemCode.ToString();
                strItem = genObj.getLabelName("ITEM");
                // Drops the last two characters of the configured label and appends a suffix; a
                // label shorter than two characters makes Substring throw, which the catch below
                // only logs.
                lblItemCode.Text = strItem.Substring(0,(strItem.Length-2))+ " Code :";
                lblItemName.Text = strItem.Substring(0, (strItem.Length - 2)) + " Name :";
                lblItem.Text = strItem;
                lblLinkedItemName.Text = "Linked " + strItem.Substring(0, (strItem.Length - 2)) + " Name :";
                txtName.Text = strItemName;

                // Quotes are doubled so the code can sit inside a SQL string literal; an empty
                // result means the code has no target yet.
                strOldTargetIdReturn = genObj.ReturnScaler(strConnstr, "select TargetId from COMPANYITEMLINK where code='" + UniqueItemCode.Replace("'", "''") + "'");
                // Stored so that btUpdate_Click can compare the newly chosen target with this one
                // after the postback.
                ViewState["OldTargetId"] = strOldTargetIdReturn;
                //New Mapping                
                if (!String.IsNullOrEmpty(strOldTargetIdReturn))
                {
                    string strOldParty = string.Empty;
                    isNewParty = false;
                    ViewState["IsNewParty"] = false;
                    // The current target's item name is shown in both the text box and the label,
                    // and its id is preset in hdfItemid, so pressing Update without choosing
                    // another item gives the "other than previous" message.
                    strOldParty = genObj.ReturnScaler(strConnstr, "select item from pitem where itemid='" + strOldTargetIdReturn.Replace("'", "''") + "'");
                    txtItemCode.Text = strOldParty;
                    LinkItemName.Text = strOldParty;
                    hdfItemid.Value = strOldTargetIdReturn;
                }
                else
                {
                    isNewParty = true;
                    // With no existing link, the drop-down list is hidden.
                    cmbItemName.Visible = false;
                    ViewState["IsNewParty"] = true;
                }
            }
            catch (Exception ex)
            {
                // Failures are only logged, so the page still renders with whatever labels were
                // set before the error.
                exp.WriteToLog("CompanyItemLink.aspx.cs:In Page_Load() Function", ex.ToString());
            }
        }

    }
    protected void btUpdate_Click(object sender, EventArgs e)
    {

        String itemCode = string.Empty;
        bool isSAveSucess = true;
        lblErrorMsg.Text = String.Empty;
        exp.WriteToLog("CompanyItemLink.aspx.cs:In btUpdate_Click() Function itemCode=",hdfItemid.Value.ToString() );
        // Unboxes the flag written by Page_Load on first load; the field's own default does not
        // survive the postback.
        isNewParty = (bool)ViewState["IsNewParty"];
        

        if (isNewParty)
        {
            // An empty hidden field means no target was chosen, and the else branch below reports
            // that.
            if (hdfItemid.Value.ToString() != String.Empty)
            {
                itemCode = hdfItemid.Value.ToString();
                isSAveSucess = true;
                //Converting Sales into perticular Mastr case and BottlePerCase.
                
                OdbcConnection Mycon;
                OdbcTransaction myTrans;
                int noOfRecordsAffected = 0;
                // The connection and transaction are opened before the try so that the catch and
                // finally blocks can roll back and close them.
                Mycon = new OdbcConnection(strConnstr);
                Mycon.Open();
                myTrans = Mycon.BeginTransaction();
                 
                //Geting new Target Sku BPC 
                    try
                    {
                    // Runs through genObj with only the connection string, not through Mycon, so
                    // this lookup is not part of myTrans.
                    strnewItemBpc = genObj.ReturnScaler(strConnstr, "select BPC from pitem where itemid='" + itemCode.Replace("'", "''") + "'");

                    // Example: a BPC of "12" gives a multiplier of 12; empty keeps 1; "0" becomes
                    // 1.
                    if (!String.IsNullOrEmpty(strnewItemBpc))
                    {
                        newItemBpc = Convert.ToDecimal(strnewItemBpc);
                        //Bpc should not be zero
                        if(newItemBpc==0)
                        {
                            newItemBpc = 1;
                        }
                    }
                      
                        
                        // The ODBC provider binds "?" markers by position and ignores the names
                        // given to AddWithValue, so the parameters below must stay in the order
                        // target id, BPC, item code. Because the INSERT has no column list, the
                        // SELECT list must follow COMPANYPURCHASES column order.
                        strQurey = " INSERT INTO COMPANYPURCHASES  SELECT c.DistributorId, a.VoucherNumber, a.VoucherDate, D.TargetId ,?";
                        // Converts the source quantity to cases and then to units of the target's
                        // pack. Example: 24 with source BottlePerCase 12 and target BPC 6 gives
                        // 24/12*6 = 12. A source BottlePerCase of 0 is read as 1 to avoid dividing
                        // by zero.
                        strQurey = strQurey + ",((PurchaseQuantity/Case   when A.BottlePerCase= 0 then 1 ELSE A.BottlePerCase end) * ? ), A.FreeQuantity, A.BillNumber, A.BillDate, A.SupplierCode, A.ItemCode, A.PriceToStockiest, A.ExpiryDate, A.LastEditDate, 0 ";
                        strQurey += "    FROM UNLINKEDCOMPANYPURCHASES A, COMPANYITEMLINK B, PDistributor C , SupplierLink D";
                        // Rows are copied only when the code is in COMPANYITEMLINK, its ERPCode
                        // maps to a PDistributor, and its SupplierCode has a SupplierLink row for
                        // that distributor.
                        strQurey = strQurey + "  WHERE A.ItemCode = B.CODE AND A.ERPCode = C.ERPCode AND D.Code=A.SupplierCode AND D.DistributorId=C.DistributorId AND A.itemcode=? ";
                        exp.WriteToLog("CompanyItemLink.aspx.cs:In btUpdate_Click() Function in  if (isNewParty)  Insert Query= ",strQurey);
                        OdbcCommand myCommand = new OdbcCommand(strQurey, Mycon);
                        myCommand.Parameters.AddWithValue("@TargetItemId", itemCode);
                        myCommand.Parameters.AddWithValue("@Bpc", newItemBpc);
                        myCommand.Parameters.AddWithValue("@ItemCode", UniqueItemCode);
                        // A timeout of 0 makes the command wait with no time limit.
                        myCommand.CommandTimeout = 0;
                        // Each command needs the pending transaction set explicitly; otherwise
                        // ExecuteNonQuery throws while the connection has an open transaction.
                        myCommand.Transaction = myTrans;                       
                         noOfRecordsAffected =  myCommand.ExecuteNonQuery();
                        exp.WriteToLog("CompanyItemLink.aspx.cs:In btUpdate_Click() Function in  if (isNewParty) noOfRecordAffected by Insert Query= ", noOfRecordsAffected.ToString());
                         // The link is set and the unlinked rows are removed only when at least
                         // one row was copied.
                         if (noOfRecordsAffected > 0)
                         {
                             // Positional order is new TargetId first, then the item code.
                             strQurey = "Update COMPANYITEMLINK set TargetId=? where code=?";
                             exp.WriteToLog("CompanyItemLink.aspx.cs:In btUpdate_Click() Function in  if (isNewParty)  Update Query= ", strQurey);
                             myCommand = new OdbcCommand(strQurey, Mycon);
                             myCommand.Parameters.AddWithValue("@TargetItemId", itemCode);
                             myCommand.Parameters.AddWithValue("@ItemCode", UniqueItemCode);
                             myCommand.CommandTimeout = 0;
                             myCommand.Transaction = myTrans;
                             noOfRecordsAffected = myCommand.ExecuteNonQuery();


                             // Deletes this code's unlinked rows whose ErpCode is in Pdistributor
                             // and whose code is in COMPANYITEMLINK; unlike the insert, this
                             // filter has no SupplierLink condition.
                             strQurey = "DELETE UNLINKEDCOMPANYPURCHASES FROM UNLINKEDCOMPANYPURCHASES A \r\n                              WHERE   A.itemcode=?  and  A.ErpCode in( select distinct Erpcode from Pdistributor)  and  A.itemcode in (select distinct code from COMPANYITEMLINK )";

                             exp.WriteToLog("CompanyItemLink.aspx.cs:In btUpdate_Click() Function  in  if (isNewParty)  DeleteQuery= ", strQurey);
                             myCommand = new OdbcCommand(strQurey, Mycon);
                             myCommand.Parameters.AddWithValue("@ItemCode", UniqueItemCode);
                             myCommand.CommandTimeout = 0;
                             myCommand.Transaction = myTrans;
                             noOfRecordsAffected = myCommand.ExecuteNonQuery();

                             isSAveSucess = true;                          
                         }
                         else
                         {
                             // When zero rows were copied, the message is shown, nothing is
                             // written, and the commit below has no changes to save.
                             isSAveSucess = false;
                             lblErrorMsg.Text ="Error while Inserting,Please contact Administrator.";
                         }
                        
                        // Commits the insert, update and delete together.
                        myTrans.Commit();
                       
                        if (isSAveSucess)
                        {
                            // Clicks the opener window's btSearch button so its list reloads, then
                            // closes this popup.
                            Response.Write ("<script language='javascript'> {window.opener.document.getElementById('btSearch').click();self.window.close();} </script>");
                        }

                    }
                    catch (Exception ex)
                    {
                        // Undoes whichever of the three statements had already run.
                        myTrans.Rollback();
                        lblErrorMsg.Text = "Error while Linking,Please contact Administrator.";
                        exp.WriteToLog("CompanyItemLink.aspx.cs:In btUpdate_Click() Function :", ex.ToString());
                        exp.WriteToLog("CompanyItemLink.aspx.cs:In btUpdate_Click() Function Query :", strQurey);
                        
                    }
                    finally
                    {
                        // Runs after either the commit or the rollback.
                        Mycon.Close();
                    }
                

            }
            else
            {
                // Builds the prompt from lblItem's text minus its last two characters, the same
                // trimming used in Page_Load.
                lblErrorMsg.Text = "Please select "+lblItem.Text.Substring(0,(lblItem.Text.Length -2))+" for Linking";
                return;                
            }
        }
        //Changing Existing mapping
        else
        {
                    try
                    {
                        string strOldBpc = String.Empty;
                        // Stays 1 if the old target has no BPC value, so the division in the
                        // update leaves quantities unchanged.
                        decimal OldItemBpc = 1;
                        if (hdfItemid.Value.ToString() != String.Empty)
                        {
                            itemCode = hdfItemid.Value.ToString();
                            // The old target comes from ViewState because the field was reset for
                            // this postback.
                            strOldTargetIdReturn =(string) ViewState["OldTargetId"];
                            // Choosing the same target again changes nothing and falls through to
                            // the "other than previous" message.
                            if (strOldTargetIdReturn != itemCode)
                            {
                                string strDistributorId = genObj.ReturnScaler(strConnstr, "select distributorId  from pdistributor where ERPCODE='" + strErpcode.Replace("'", "''") + "'");

                                //Geting new Target Sku BPC 
                                strnewItemBpc = genObj.ReturnScaler(strConnstr, "select BPC from pitem where itemid='"+ itemCode.Replace("'", "''") +"'");

                                //Geting Old Target Sku BPC 
                                strOldBpc = genObj.ReturnScaler(strConnstr, "select BPC from pitem where itemid='" + strOldTargetIdReturn.Replace("'", "''") + "'");
                                if (!String.IsNullOrEmpty(strOldBpc))
                                {
                                    OldItemBpc = Convert.ToDecimal(strOldBpc);
                                    //Bpc should not be zero
                                    if (OldItemBpc == 0)
                                    {
                                        OldItemBpc = 1;
                                    }
                                }
                                // Same rule as for the old BPC: empty keeps 1, and zero becomes 1.
                                if (!String.IsNullOrEmpty(strnewItemBpc))
                                {
                                    newItemBpc = Convert.ToDecimal(strnewItemBpc);
                                    //Bpc should not be zero
                                    if (newItemBpc == 0)
                                    {
                                        newItemBpc = 1;
                                    }
                                }
                                // Rescales only this code's rows that still point at the old
                                // target. Example: 24 with old BPC 12 and new BPC 6 gives 24/12*6
                                // = 12. The positional order is old BPC, new BPC, new id, old id,
                                // item code.
                                strQurey = "Update  COMPANYPURCHASES  set COMPANYPURCHASES.PurchaseQuantity=( (PurchaseQuantity/?) *? ) ,  ItemId=?   where   ItemId=?  and ItemCode=? ";
                                exp.WriteToLog("CompanyItemLink.aspx.cs:In btUpdate_Click() Function in ELSE if (isNewParty)  Insert Query= ",strQurey);
                                OdbcConnection Mycon;
                                OdbcTransaction myTrans;
                                Mycon = new OdbcConnection(strConnstr);
                                Mycon.Open();
                                // The transaction covers only the two updates; the BPC lookups
                                // above ran outside it.
                                myTrans = Mycon.BeginTransaction();
                                try
                                {

                                    // One command object is reused for both updates;
                                    // Parameters.Clear below restarts the positional list for the
                                    // second statement.
                                    using (OdbcCommand Command = new OdbcCommand())
                                    {
                                        Command.CommandText = strQurey;
                                        Command.CommandTimeout = 0;
                                        Command.Connection = Mycon;
                                        Command.Transaction = myTrans;
                                        Command.Parameters.AddWithValue("@OldBpc", OldItemBpc);
                                        Command.Parameters.AddWithValue("@NewBpc", newItemBpc);
                                        Command.Parameters.AddWithValue("@ItemId", itemCode);
                                        Command.Parameters.AddWithValue("@OldItemId", strOldTargetIdReturn);
                                        Command.Parameters.AddWithValue("@ItemCode", UniqueItemCode);
                                        Command.ExecuteNonQuery();
                                        // The extra TargetId condition changes the link only while
                                        // it still points at the old target.
                                        strQurey = "Update COMPANYITEMLINK set TargetId=? where TargetId=? and  code=? ";
                                        exp.WriteToLog("CompanyItemLink.aspx.cs:In btUpdate_Click() Function in ELSE if (isNewParty)  Update Query= ", strQurey);
                                        Command.CommandText = strQurey;
                                        Command.CommandTimeout = 0;
                                        Command.Connection = Mycon;
                                        Command.Transaction = myTrans;
                                        Command.Parameters.Clear();
                                        Command.Parameters.AddWithValue("@ItemId", itemCode);
                                        Command.Parameters.AddWithValue("@OldItemId", strOldTargetIdReturn);
                                        Command.Parameters.AddWithValue("@ItemCode", UniqueItemCode);
                                        Command.ExecuteNonQuery();
                                    }
                                    // Commits the rescaled quantities and the new link together,
                                    // and only then refreshes the opener.
                                    myTrans.Commit();
                                    Response.Write(@"<script language='javascript'> {window.opener.document.getElementById('btSearch').click();self.window.close();} </script>");
                                }
                                catch(Exception ex)
                                {
                                    // Rolls back both updates if either one failed.
                                    myTrans.Rollback();
                                    lblErrorMsg.Text = "Error while Linking,Please contact Administrator.";
                                    exp.WriteToLog("CompanyItemLink.aspx.cs:In btUpdate_Click() Function",ex.ToString());
                                    exp.WriteToLog("CompanyItemLink.aspx.cs:In btUpdate_Click() Function Query :", strQurey);
                                }
                                finally
                                {
                                    Mycon.Close();
                                }
                            }
                            else
                            {
                                lblErrorMsg.Text = "Please select " + lblItem.Text.Substring(0, (lblItem.Text.Length - 2)) + " other than previous.";                                
                            }
                        }
                        else
                        {
                            lblErrorMsg.Text = "Please select " + lblItem.Text.Substring(0, (lblItem.Text.Length - 2)) + " for Linking";                            
                        }
                    }
                        catch (Exception ex)
                        {
                            // Catches failures outside the transaction, such as a lookup error or
                            // Convert.ToDecimal throwing on a BPC that is not numeric.
                            lblErrorMsg.Text = "Error while Linking,Please contact Administrator.";
                            exp.WriteToLog("CompanyItemLink.aspx.cs:In btUpdate_Click() Function else of  if (isNewParty)",ex.ToString());
                            exp.WriteToLog("CompanyItemLink.aspx.cs:In btUpdate_Click() Function Query :", strQurey);
                        }
        } 
    
    }

    public void btCancel_Click(object sender, EventArgs e)
    {
        // Cancel writes nothing to the database; it only emits the closing script.
        Close();
    }

    private void Close()
    {
        /*The Close code for IE and Firefox*/
        string close = "<SCRIPT language=javascript>window.close();</SCRIPT>";
        // Written directly into the response, so the browser closes the window when this output is
        // rendered.
        Response.Write(close);
    }


    protected void btDelete_Click(object sender, EventArgs e)
    {
        
    }
}
