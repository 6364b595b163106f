/*
 * Lets a user link an item code that arrives unlinked, passed in the query string, to a target
 * item id, and moves the purchase rows that depend on it. Page_Load first checks the user's rights
 * for this URL against CONTROLMASTER and CONTROLACCESSRIGHTS. On first load it reads any existing
 * TargetId for the code and stores it, and whether the link is new, in ViewState. btUpdate_Click
 * reads those back. For a new link, it copies unlinked purchases into COMPANYPURCHASES with
 * quantities rescaled by the target's BPC, sets the TargetId and deletes the copied source rows,
 * all in one transaction. For a relink, it rescales existing purchases from the old BPC to the new
 * one and repoints them. ReturnScaler runs each single-value lookup on its own connection.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.Odbc;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;


public class CompanyItemLink : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    protected HtmlHead Head1;
    protected UserControl_RedirectToLogin ucId;
    protected ScriptManager ScriptManager1;
    protected Label errLbl;
    protected Label lblItemCode;
    protected Label txtCode;
    protected Label lblItemName;
    protected Label txtName;
    protected Label lblItem;
    protected TextBox txtItemCode;
    protected AjaxControlToolkit.AutoCompleteExtender aceCname;
    protected HiddenField hdfItemid;
    protected AjaxControlToolkit.TextBoxWatermarkExtender TextBoxWatermarkExtender1;
    protected DropDownList cmbItemName;
    protected Label lblLinkedItemName;
    protected Label LinkItemName;
    protected Label lblErrorMsg;
    protected Button btUpdate;
    protected Button btCancel;
    protected HtmlForm Form1;

    /// <summary>
    /// TargetId found for the code on first load; on postback it is refilled from
    /// ViewState["OldTargetId"], because fields do not survive between requests.
    /// </summary>
    private string strOldTargetIdReturn;
    /// <summary>
    /// Set by Page_Load when the rights check fails. btUpdate_Click tests it too, which works
    /// because Page_Load runs before control events in the same request.
    /// </summary>
    private bool hasNoAccess;
    private OdbcCommand Odbc;
    private OdbcConnection con;
    private OdbcCommand cm;
    private OdbcCommand cmdUrl;

    private String UniqueItemCode = string.Empty;
    private String strItemName = string.Empty;
    private String strQurey = string.Empty;
    private String strConnstr = string.Empty;
    private String strErpcode = string.Empty;
    private String strItemcode = string.Empty;
    private DataSet ds = new DataSet();
    /// <summary>
    /// True when the code has no TargetId yet. Postbacks take the value from
    /// ViewState["IsNewParty"], not from this initializer.
    /// </summary>
    private bool isNewParty = true;
    /// <summary>
    /// Bottles-per-case of the target item. It stays 1 when the lookup returns empty, and zero is
    /// also turned into 1.
    /// </summary>
    private decimal newItemBpc = 1;
    private string strnewItemBpc = string.Empty;
    private string strItem = string.Empty;
    Export exp = new Export();
    GenClass genObj = new GenClass();
    /// <summary>
    /// Picks which login page a failed rights check redirects to. A missing setting converts to
    /// false.
    /// </summary>
    public  bool IsOktaLogin = Convert.ToBoolean(ConfigurationManager.AppSettings["IsOktaLogin"]);
    
    protected System.Web.Profile.DefaultProfile Profile
    {
        get
        {
            return ((System.Web.Profile.DefaultProfile)(this.Context.Profile));
        }
    }
    protected ASP.global_asax ApplicationInstance
    {
        get
        {
            return ((ASP.global_asax)(this.Context.ApplicationInstance));
        }
    }
    /// <summary>
    /// Runs during the user control's Init, which happens before the page's Load.
    /// </summary>
    protected void ucId_Init(object sender, System.EventArgs e)
    {
        ucId.Redirect();
    }
    protected void Page_Load(object sender, EventArgs e)
    {

        // Security Check
        try
        {
            // This connection is used only for the two rights queries below. Data reads go through
            // ReturnScaler with strConnstr.
            con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
            string strUrl = HttpContext.Current.Request.FilePath;

            if (con.State == ConnectionState.Closed)
            {
                con.Open();
            }
            // Returns a row only when the user holds an access right for the control whose Url
            // matches this page.
            string sqlString = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where " +
                               "CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and UserId = ? and CONTROLACCESSRIGHTS.ControlId = " +
                               "(select top 1 Id from CONTROLMASTER where Url = ?)";

           cm = new OdbcCommand(sqlString, con);
            cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["LoginId"];
            // Slashes are stripped from the request path before matching, so
            // "/CompanyItemLink.aspx" becomes "CompanyItemLink.aspx" and
            // "/app/CompanyItemLink.aspx" becomes "appCompanyItemLink.aspx".
            cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = strUrl.Replace("/", "");
           

            cmdUrl = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", con);
            cmdUrl.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = strUrl.Replace("/", "");

            // Access is refused only when the user has no right and the page is registered in
            // CONTROLMASTER. A page with no CONTROLMASTER row is let through.
            if (cm.ExecuteScalar() == null)
            {
                if (cmdUrl.ExecuteScalar() != null)
                {
                    exp.WriteToLog("CompanyItemLink.aspx.cs :Page Load ", "User do not have access rights");

                    hasNoAccess = true;
                    // Redirect with false plus CompleteRequest ends the request without aborting
                    // the thread. The page lifecycle still continues, which is why hasNoAccess is
                    // checked after this block and in btUpdate_Click.
                    Response.Redirect("Menu.aspx", false);
                    this.Context.ApplicationInstance.CompleteRequest();
                }
            }
            con.Close();
        }
        catch (Exception ex)
        {
            // Any exception during the rights check, such as a failed connection, sends the user
            // to the login page.
            if (IsOktaLogin)
            {
                Response.Redirect("DefaultOkta.aspx");
            }
            else
            {
                Response.Redirect("DynamicLogin.html");
            }

            exp.WriteToLog("CompanyItemLink.aspx.cs :Page Load ", ex.ToString());
        }

        /************ End of Security check ***********************/

        if (hasNoAccess)
        {
            return;
        }



        ///fromqueruy string  uniqueitem id
        strConnstr = ConfigurationSettings.AppSettings["ConnectionString"].ToString();
        // All three query-string values must be present. ToString() on a missing one throws, and
        // these lines sit outside any try block.
        UniqueItemCode = Request.QueryString["UniqueItemID"].ToString();
        strItemName = Request.QueryString["ItemName"].ToString();
        strErpcode = Request.QueryString["ERPCODE"].ToString();
        if (!IsPostBack)
        {
            try
            {
                txtCode.Text = UniqueItemCode.ToString();
                strItem = genObj.getLabelName("ITEM");
                // The label text with its last two characters removed is reused to build the code,
                // name and linked-name captions, so the label must be at least two characters
                // long.
                lblItemCode.Text = strItem.Substring(0, strItem.Length - 2) + " Code :";
                lblItemName.Text = strItem.Substring(0, strItem.Length - 2) + " Name :";
                lblItem.Text = strItem;
                lblLinkedItemName.Text = "Linked " + strItem.Substring(0, strItem.Length - 2) + " Name :";

                txtName.Text = strItemName;
                Odbc = new OdbcCommand();
                string strqurey = "select TargetId from COMPANYITEMLINK where code= ?";
                Odbc.CommandText = strqurey;
                Odbc.Parameters.Add(new OdbcParameter("code", OdbcType.VarChar)).Value = UniqueItemCode;
                // ReturnScaler gives "" both when no link row exists and when TargetId is NULL.
                // Either case is treated as a new link below.
                strOldTargetIdReturn = ReturnScaler(strConnstr, Odbc);
                // Kept across postbacks so btUpdate_Click can compare the new choice with the old
                // target and find the purchase rows still pointing at it.
                ViewState["OldTargetId"] = strOldTargetIdReturn;

                if (!string.IsNullOrEmpty(strOldTargetIdReturn))
                {
                    string strItemCode = string.Empty;
                    isNewParty = false;
                    ViewState["IsNewParty"] = false;
                    // Turns the stored target id back into its item text so the current link can
                    // be shown and the hidden id prefilled.
                    strqurey = "select item from PItemMaster where itemid= ?";
                    Odbc.CommandText = strqurey;
                    Odbc.Parameters.Clear();
                    Odbc.Parameters.Add(new OdbcParameter("itemid", OdbcType.VarChar)).Value = strOldTargetIdReturn;
                    strItemCode = ReturnScaler(strConnstr, Odbc);
                    txtItemCode.Text = strItemCode;
                   
                    LinkItemName.Text = strItemCode;
                    hdfItemid.Value = strOldTargetIdReturn;

                }
                else
                {
                    isNewParty = true;
                    // For a new link, cmbItemName is hidden. The target is taken from txtItemCode
                    // and hdfItemid.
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

    protected void btUpdate_Click(object sender, EventArgs e)
    {
        if (hasNoAccess)
        {
            return;
        }
        String strTarget = string.Empty;
        bool isSuccess = true;
        lblErrorMsg.Text = "";
        exp.WriteToLog("CompanyItemLink.aspx.cs:In btUpdate_Click() Function itemCode=", hdfItemid.Value.ToString());
        // Throws if ViewState lacks the flag, for example when the first-load block failed before
        // setting it. That exception is not caught here.
        isNewParty = (bool)ViewState["IsNewParty"];
        if (isNewParty)
        {


            // hdfItemid carries the chosen target item id. An empty value means nothing was
            // picked, and the user is asked to select one.
            if (hdfItemid.Value.ToString() != "")
            {
                strTarget = hdfItemid.Value.ToString();
                isSuccess = true;
                int strimportvalue = 0;
                OdbcTransaction objTrans;

                // The insert, link update and delete share this connection and transaction so they
                // commit or roll back together. The BPC lookup goes through ReturnScaler on a
                // separate connection outside the transaction.
                OdbcConnection ODBCcon = new OdbcConnection(strConnstr);
                ODBCcon.Open();
                objTrans = ODBCcon.BeginTransaction();

                try
                {
                            string strqurey = "select BPC from PItemMaster where itemid= ?";
                            OdbcCommand Odbc = new OdbcCommand();
                            Odbc.CommandText = strqurey;
                            Odbc.Parameters.Add(new OdbcParameter("itemid", OdbcType.VarChar)).Value = strTarget;
                            strnewItemBpc = ReturnScaler(strConnstr, Odbc);
                            // A zero BPC would zero every converted quantity in the multiplication
                            // below, so it is replaced by 1. Empty results keep the default of 1.
                            if (!string.IsNullOrEmpty(strnewItemBpc))
                            {
                                newItemBpc = Convert.ToDecimal(strnewItemBpc);
                                if (newItemBpc == 0)
                                {
                                    newItemBpc = 1;
                                }
                            }


                            // The first ? supplies ItemId and the second filters A.itemcode. Only
                            // unlinked rows whose code has a COMPANYITEMLINK row, whose ERPCode
                            // matches a distributor and whose supplier has a SupplierLink for that
                            // distributor are copied.
                            strQurey = " INSERT INTO COMPANYPURCHASES ([DistributorId],[VoucherNumber],[VoucherDate],[SupplierId],[ItemId],[PurchaseQuantity],[FreeQuantity],[BillNumber],[BillDate],[SupplierCode],[ItemCode],[PriceToStockiest],[Expirydate],[InsertedDate],[Status],[TextPurchaseQuantity],[TextFreeQuantity],[HashKey]) " +
                                    " SELECT c.DistributorId, a.VoucherNumber, a.VoucherDate, D.TargetId ,?";
                            // Converts quantity from the source's bottles-per-case into the
                            // target's. For example, 24 with BottlePerCase 12 and a target BPC of
                            // 6 gives (24/12)*6 = 12. A zero BottlePerCase is read as 1, and the
                            // target BPC is inlined as a literal.
                            strQurey += ",((PurchaseQuantity/Case   when A.BottlePerCase= 0 then 1 ELSE A.BottlePerCase end) * " + newItemBpc + " )" +
                                        ", A.FreeQuantity, A.BillNumber, A.BillDate, A.SupplierCode, A.ItemCode, A.PriceToStockiest, A.ExpiryDate, A.LastEditDate, 0,A.TextPurchaseQuantity,A.TextFreeQuantity,A.HashKey";
                            strQurey += "    FROM UNLINKEDCOMPANYPURCHASES A, COMPANYITEMLINK B, PDistributor C , SupplierLink D" +
                                      "  WHERE A.ItemCode = B.CODE AND A.ERPCode = C.ERPCode AND D.Code=A.SupplierCode AND D.DistributorId=C.DistributorId AND A.itemcode= ? ";
                        exp.WriteToLog("CompanyItemLink.aspx.cs:In btUpdate_Click() Function in  if (isNewParty)  Insert Query= ", strQurey);
                        OdbcCommand cm = new OdbcCommand(strQurey, ODBCcon);
                        // ODBC binds ? markers by position, not by name, so the Add order must
                        // match the ? order in the SQL.
                        cm.Parameters.Add(new OdbcParameter("ItemId", OdbcType.VarChar)).Value = strTarget;
                        cm.Parameters.Add(new OdbcParameter("A.itemcode", OdbcType.VarChar)).Value = UniqueItemCode;
                        // A timeout of 0 means no limit, so large copies are not cut off.
                        cm.CommandTimeout = 0;
                        cm.Transaction = objTrans;
                        strimportvalue = cm.ExecuteNonQuery();
                        exp.WriteToLog("CompanyItemLink.aspx.cs:In btUpdate_Click() Function in  if (isNewParty) noOfRecordAffected by Insert Query= ", strimportvalue.ToString());

                        // The link update and delete run only when at least one row was copied.
                        // Otherwise the source rows stay and an error is shown.
                        if (strimportvalue > 0)
                        {

                            strQurey = "Update COMPANYITEMLINK set TargetId= ? where code= ?";
                            exp.WriteToLog("CompanyItemLink.aspx.cs:In btUpdate_Click() Function in  if (isNewParty)  Update Query= ", strQurey);
                            cm = new OdbcCommand(strQurey, ODBCcon);
                            cm.Parameters.Add(new OdbcParameter("TargetId", OdbcType.VarChar)).Value = strTarget;
                            cm.Parameters.Add(new OdbcParameter("code", OdbcType.VarChar)).Value = UniqueItemCode;
                            cm.CommandTimeout = 0;
                            cm.Transaction = objTrans;
                            strimportvalue = cm.ExecuteNonQuery();

                            // Removes the code's unlinked rows whose ErpCode belongs to a
                            // distributor and whose code appears in COMPANYITEMLINK, matching the
                            // rows the insert drew from.
                            strQurey = "DELETE UNLINKEDCOMPANYPURCHASES FROM UNLINKEDCOMPANYPURCHASES A \r\n                              WHERE   A.itemcode=?  and  A.ErpCode in( select distinct Erpcode from Pdistributor)  and  A.itemcode in (select distinct code from COMPANYITEMLINK )";
                            exp.WriteToLog("CompanyItemLink.aspx.cs:In btUpdate_Click() Function  in  if (isNewParty)  DeleteQuery= ", strQurey);
                            cm = new OdbcCommand(strQurey, ODBCcon);
                            cm.Parameters.Add(new OdbcParameter("A.itemcode", OdbcType.VarChar)).Value = UniqueItemCode;
                            cm.CommandTimeout = 0;
                            cm.Transaction = objTrans;
                            strimportvalue = cm.ExecuteNonQuery();
                            isSuccess = true;
                        }
                        else
                        {
                            isSuccess = false;
                            lblErrorMsg.Text = "Error while Inserting,Please contact Administrator.";
                        }

                    

                    // Commit also runs when the insert affected no rows; in that case the
                    // transaction holds no changes.
                    objTrans.Commit();
                    if (isSuccess)
                    {

                        // On success the opener window's search button is clicked to refresh its
                        // list, and this popup closes itself.
                        Response.Write("<script language='javascript'> {window.opener.document.getElementById('btSearch').click();self.window.close();} </script>");
                    }

                }
                catch (Exception ex)
                {
                    // Any failure in the insert, update or delete undoes all three, leaving the
                    // unlinked rows in place.
                    objTrans.Rollback();
                    lblErrorMsg.Text = "Error while Linking,Please contact Administrator.";
                    exp.WriteToLog("CompanyItemLink.aspx.cs:In btUpdate_Click() Function :", ex.ToString());
                    exp.WriteToLog("CompanyItemLink.aspx.cs:In btUpdate_Click() Function Query :", strQurey);
                }
                finally
                {
                    ODBCcon.Close();
                }



            }
            else
            {
                lblErrorMsg.Text = "Please select " + lblItem.Text.Substring(0, lblItem.Text.Length - 2) + " for Linking";
                return;
            }

        }


        else
        {




            try
            {
                string strqurey = string.Empty;
                string strOldTargetValue = string.Empty;
                // Defaults to 1 so an old target without a BPC row leaves quantities unscaled on
                // the divide side.
                decimal oldItemBpc = 1;

                if (hdfItemid.Value.ToString() != "")
                {

                    strTarget = hdfItemid.Value.ToString();

                    strOldTargetIdReturn = (string)ViewState["OldTargetId"];



                    // Relinking to the same target would change nothing, so it is rejected with a
                    // message.
                    if (strOldTargetIdReturn != strTarget)
                    {
                        Odbc = new OdbcCommand();
                        strqurey = "select distributorId  from pdistributor where ERPCODE= ?";
                        Odbc.CommandText = strqurey;
                        Odbc.Parameters.Add(new OdbcParameter("ERPCODE", OdbcType.VarChar)).Value = strErpcode;
                        ReturnScaler(strConnstr, Odbc);


                        Odbc = new OdbcCommand();
                        strqurey = "select BPC from pitem where itemid=?";
                        Odbc.CommandText = strqurey;
                        Odbc.Parameters.Add(new OdbcParameter("itemid", OdbcType.VarChar)).Value = strTarget;
                        strnewItemBpc = ReturnScaler(strConnstr, Odbc);

                        Odbc = new OdbcCommand();
                        strqurey = "select BPC from pitem where itemid= ?";
                        Odbc.CommandText = strqurey;
                        Odbc.Parameters.Add(new OdbcParameter("itemid", OdbcType.VarChar)).Value = strOldTargetIdReturn;
                        strOldTargetValue = ReturnScaler(strConnstr, Odbc);

                        // The old BPC is the divisor, so zero is replaced by 1 to avoid dividing
                        // by zero. A non-numeric value makes Convert.ToDecimal throw, which the
                        // outer catch reports.
                        if (!string.IsNullOrEmpty(strOldTargetValue))
                        {
                            oldItemBpc = Convert.ToDecimal(strOldTargetValue);
                            if (oldItemBpc == 0)
                            {
                                oldItemBpc = 1;
                            }
                        }
                        if (!string.IsNullOrEmpty(strnewItemBpc))
                        {
                            newItemBpc = Convert.ToDecimal(strnewItemBpc);
                            if (newItemBpc == 0)
                            {
                                newItemBpc = 1;
                            }
                        }


                        OdbcConnection ODBCcon = new OdbcConnection(strConnstr);
                        ODBCcon.Open();


                        // Rescales from the old item's case size to the new one. For example, 24
                        // with old BPC 12 and new BPC 6 gives (24/12)*6 = 12. Both BPCs are
                        // inlined as quoted literals, while ItemId and ItemCode are bound.
                        strQurey = "Update  COMPANYPURCHASES  set COMPANYPURCHASES.PurchaseQuantity= ( (PurchaseQuantity/'" + oldItemBpc + "') *'" + newItemBpc + "' ) "
                                  + ",  ItemId= ?   where   ItemId= ?  and ItemCode= ? ";
                        exp.WriteToLog("CompanyItemLink.aspx.cs:In btUpdate_Click() Function in ELSE if (isNewParty)  Insert Query= ", strQurey);
                        OdbcTransaction objTrans;
                        objTrans = ODBCcon.BeginTransaction();
                        try
                        {
                            using (OdbcCommand cm = new OdbcCommand())
                            {
                                cm.CommandText = strQurey;
                                // Positional binding order is new target id, old target id, then
                                // item code, matching SET ItemId, WHERE ItemId and ItemCode.
                                cm.Parameters.Add(new OdbcParameter("ItemId", OdbcType.VarChar)).Value = strTarget;
                                cm.Parameters.Add(new OdbcParameter("ItemId", OdbcType.VarChar)).Value = strOldTargetIdReturn;
                                cm.Parameters.Add(new OdbcParameter("ItemCode", OdbcType.VarChar)).Value = UniqueItemCode;

                                cm.CommandTimeout = 0;
                                cm.Connection = ODBCcon;
                                cm.Transaction = objTrans;
                                cm.ExecuteNonQuery();



                                // Changes the link row only if it still points at the old target,
                                // inside the same transaction as the purchase rescale.
                                strQurey = "Update COMPANYITEMLINK set TargetId= ? where TargetId= ? and  code= ? ";

                                exp.WriteToLog("CompanyItemLink.aspx.cs:In btUpdate_Click() Function in ELSE if (isNewParty)  Update Query= ", strQurey);
                                // The same command object is reused, so its old parameters are
                                // cleared before the three new ones are bound in ? order.
                                cm.Parameters.Clear();
                                cm.Parameters.Add(new OdbcParameter("TargetId", OdbcType.VarChar)).Value = strTarget;
                                cm.Parameters.Add(new OdbcParameter("TargetId", OdbcType.VarChar)).Value = strOldTargetIdReturn;
                                cm.Parameters.Add(new OdbcParameter("code", OdbcType.VarChar)).Value = UniqueItemCode;

                                cm.CommandText = strQurey;
                                cm.CommandTimeout = 0;
                                cm.Connection = ODBCcon;
                                cm.Transaction = objTrans;
                                cm.ExecuteNonQuery();
                            }
                            // Purchase rows and link row are committed together. The popup then
                            // refreshes its opener and closes, as in the new-link path.
                            objTrans.Commit();
                            Response.Write("<script language='javascript'> {window.opener.document.getElementById('btSearch').click();self.window.close();} </script>");

                        }
                        catch (Exception ex)
                        {
                            objTrans.Rollback();
                            lblErrorMsg.Text = "Error while Linking,Please contact Administrator.";
                            exp.WriteToLog("CompanyItemLink.aspx.cs:In btUpdate_Click() Function", ex.ToString());
                            exp.WriteToLog("CompanyItemLink.aspx.cs:In btUpdate_Click() Function Query :", strQurey);
                        }
                        finally
                        {
                            ODBCcon.Close();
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
                // Catches failures before the transaction begins, such as BPC conversion errors or
                // a failed connection open. Nothing has been written at that point.
                lblErrorMsg.Text = "Error while Linking,Please contact Administrator.";

                exp.WriteToLog("CompanyItemLink.aspx.cs:In btUpdate_Click() Function else of  if (isNewParty)", ex.ToString());
                exp.WriteToLog("CompanyItemLink.aspx.cs:In btUpdate_Click() Function Query :", strQurey);
            }
        }


    }


    public void btCancel_Click(object sender, EventArgs e)
    {
        this.Close();
    }

    private void Close()
    {
        // Writes a script that closes the popup window without saving anything.
        string script = "<SCRIPT language=javascript>window.close();</SCRIPT>";
        Response.Write(script);
    }
    protected void btDelete_Click(object sender, EventArgs e)
    {
    }





    /// <summary>
    /// Opens a fresh connection for each call, runs the command and returns the first column of the
    /// first row as a string. It returns "" for no row, DBNull or an OdbcException, so callers
    /// cannot tell these cases apart. Other exception types propagate.
    /// </summary>
    public string ReturnScaler(string connectionString, OdbcCommand cmd)
    {
        String strName = "";
        OdbcConnection ODBCcon = new OdbcConnection(connectionString);
        try
        {
            // Records a location marker in session before the connection opens.
            HttpContext.Current.Session["ErrorLocation"] = "GenClass Class, ReturnScaler Function";
            HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";
            ODBCcon.Open();
            cmd.Connection = ODBCcon;
            // Removes the command timeout, the same as the transactional commands.
            cmd.CommandTimeout = 0;
            object value = cmd.ExecuteScalar();
            if (value != null && value != DBNull.Value)
            {
                strName = value.ToString();
            }
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("GenClass Class, ReturnScaler Function", ex.ToString());
        }
        finally
        {
            // The connection is closed in every case, including after a caught error, so each call
            // leaves no connection open.
            if (ODBCcon.State == ConnectionState.Open)
            {

                ODBCcon.Close();
            }
        }
        return strName;
    }



}
