/*
 * Lets a user reorder the entries of the CUSTOMERCLASS group and save that order. A list box is
 * bound to items whose text is "Name (n)", where n is the stored display order, and whose value is
 * the subgroup Id. Items move with the Up and Down buttons, or through a query string with
 * oldDispOrder, newDispOrder and Id that Page_Load applies. btnUpdateDisp_Click opens
 * SequenceDetails.aspx with the selected item's order and Id. btAdd_Click writes positions 1 to n
 * back in list order, logs audit text, then rebuilds the sequence text columns that depend on
 * display order. Parsing the item text relies on the last space coming just before "(n)".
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

public partial class CustomerClassSequence : System.Web.UI.Page
{
    GenClass objGen = new GenClass();
    Report Move = new Report();
    /// <summary>
    /// DispOrder and Id are filled by btnUpdateDisp_Click and then put into the popup URL.
    /// </summary>
    String strConn, strsql, DispOrder, Id, strCustClass;
    String buttonClick = "";
    OdbcDataReader rdr;
    OdbcCommand cmd;
    OdbcConnection conn = new OdbcConnection();
    Export exp = new Export();
    /// <summary>
    /// Set on every request in Page_Load and written to the audit log by btAdd_Click before each
    /// update.
    /// </summary>
    String valuesBeforeOperation = "";
    String valuesAfterOperation = "";
    AreaTree areaObj = new AreaTree();
    /// <summary>
    /// Set only when a query-string move is applied. Otherwise it stays null and the audit text
    /// ends without an item name.
    /// </summary>
    String oldItem;

    protected void Page_Load(object sender, EventArgs e)
    {
        Session["ErrorLocation"] = "Error in CustomerClassSequence.aspx.cs:In Page_Load()";
        Session["ErrorPosition"] = "Before call to fillCombo()";
        strConn = ConfigurationSettings.AppSettings["connectionstring"];
        // Disabled on every request and enabled again only by a move in this same request, so
        // saving is offered only on the page rendered right after a reorder.
        btAdd.Enabled = false;
       
        try
        {
            if (!Page.IsPostBack)
            {
                strCustClass = objGen.getLabelName("CUSTOMERCLASS");
                // Drops the last two characters of the label name before adding " List:". "ABCDE"
                // becomes "ABC List:". A name shorter than two characters throws.
                lblCustomerClassList.Text = strCustClass.Substring(0, strCustClass.Length - 2) + " List:";
                fillCombo();
                String oldDispOrder = Request.QueryString["oldDispOrder"];
                String newDispOrder = Request.QueryString["newDispOrder"];
                String Id = Request.QueryString["Id"];
                if (newDispOrder != null)
                {
                    // Positions are 1-based. Only an upper bound against the item count is checked
                    // here.
                    if (int.Parse(newDispOrder) > lbItemSequence.Items.Count)
                    {
                        lblErrorMsg.Text = "Display order should not greater than the number of Customer Class Sequences";
                    }
                    else
                    {
                        
                        // Strips the " (n)" suffix at the last space, so "Gold Plus (3)" gives
                        // "Gold Plus". The new item shows the new position and keeps the Id as its
                        // value.
                        String value = lbItemSequence.Items[int.Parse(oldDispOrder) - 1].Text.Remove(lbItemSequence.Items[int.Parse(oldDispOrder) - 1].Text.LastIndexOf(' '));
                        ListItem item = new ListItem(value + " (" + newDispOrder + ")", Id);
                        oldItem = lbItemSequence.Items[int.Parse(newDispOrder) - 1].Text.Remove(lbItemSequence.Items[int.Parse(newDispOrder) - 1].Text.LastIndexOf(' '));
                        // Moving down (old 2, new 4, list A B C D E): insert at index 4 to get A B
                        // C D B' E, then remove index 1 to get A C D B' E, so the item lands at
                        // position 4. Other items keep their old "(n)" text until the list is
                        // bound again.
                        if (int.Parse(oldDispOrder) - int.Parse(newDispOrder) < 0)
                        {
                            lbItemSequence.Items.Insert(int.Parse(newDispOrder), item);
                            lbItemSequence.Items.RemoveAt(int.Parse(oldDispOrder) - 1);
                        }
                        else if (int.Parse(oldDispOrder) - int.Parse(newDispOrder) > 0)
                        {
                            // Moving up (old 4, new 2): remove D to get A B C E, then insert at
                            // index 1 to get A D' B C E. When old equals new, nothing moves but
                            // saving is still enabled.
                            lbItemSequence.Items.RemoveAt(int.Parse(oldDispOrder) - 1);
                            lbItemSequence.Items.Insert(int.Parse(newDispOrder) - 1, item);
                        }
                        btAdd.Enabled = true;
                    }
                    Session["ErrorPosition"] = "After call to fillCombo()";
                    lbItemSequence.SelectedIndex = 0;
                }
            }
            valuesBeforeOperation = "Before Changes in CustomerClassSequence Record with Item" + oldItem;
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("CustomerClassSequence.aspx.cs:In Page_Load() Function", ex.ToString());
        }
    }

    private void fillCombo()
    {
        Session["ErrorLocation"] = "Error in CustomerClassSequence.aspx.cs:In Page_Load()";
        Session["ErrorPosition"] = "Before binding lbCustomerClassSequence";
        try
        {
            // The whole SQL text goes in as FillDropDown's TableName argument.
            lbItemSequence.DataSource = FillDropDown(ConfigurationSettings.AppSettings["ConnectionString"], "select Name + ' ' + '(' +CAST(DisplayOrder AS varchar)+ ')' AS Name,Id, DisplayOrder from subgroupmaster, subgroupmastersequence where groupid='CUSTOMERCLASS' and subgroupmaster.id=subgroupmastersequence.subgroupid order by displayorder");
            lbItemSequence.DataTextField = "Name";
            lbItemSequence.DataValueField = "id";
            lbItemSequence.DataBind();
            Session["ErrorPosition"] = "After binding lbOctroiZone";
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("CustomerClassSequence.aspx.cs:In fillCombo() Function", ex.ToString());
        }
    }

    /// <summary>
    /// Runs the given SQL and returns the filled DataSet. On an OdbcException it logs the error and
    /// returns an empty DataSet, so the bound list comes out empty.
    /// </summary>
    public DataSet FillDropDown(string connectionString,string TableName)
    {
        Session["ErrorLocation"] = "Error in CustomerClassSequence.aspx.cs:In FillDropDown()";
        Session["ErrorPosition"] = "Before OdbcConnection";
        DataSet ds = new DataSet();
        OdbcConnection odc = new OdbcConnection(connectionString);
        try
        {
            odc.Open();
            String SQL = TableName;
            OdbcDataAdapter da = new OdbcDataAdapter(SQL, odc);
            da.SelectCommand.CommandTimeout = 0;
            // The SQL text also becomes the DataTable's name. Binding to the DataSet uses its
            // first table.
            da.Fill(ds, TableName);
            Session["ErrorPosition"] = "After da.Fill()";
            odc.Close();
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("CustomerClassSequence.aspx.cs:In FillDropDown() Function", ex.ToString());
        }
        finally
        {
            if (odc.State == ConnectionState.Open)
            {
                odc.Close();
            }
        }
        return (ds);
    }

    protected void btnRowsUP_Click(object sender, EventArgs e)
    {
        btAdd.Enabled = true;
        // The bool picks the direction: true for Up, false for Down. reorderList receives the list
        // box itself.
        Move.reorderList(lbItemSequence, true);
        buttonClick = "Up";
        Session["sessbuttonClick"] = buttonClick;
    }

    protected void btnRowDown_Click(object sender, EventArgs e)
    {
        btAdd.Enabled = true;
        Move.reorderList(lbItemSequence, false);
        buttonClick = "Down";
        Session["sessbuttonClick"] = buttonClick;
    }

    /// <summary>
    /// Saves the order as shown. The item at index 0 gets DisplayOrder 1, the next gets 2, and so
    /// on, each matched by the item's Id value.
    /// </summary>
    protected void btAdd_Click(object sender, EventArgs e)
    {
        Session["ErrorLocation"] = "Error in CustomerClassSequence.aspx.cs:In btAdd_Click()";
        Session["ErrorPosition"] = "Before Updation in subgroupmaster Table";
        String sessbuttonClick = (String)Session["sessbuttonClick"];
        int i = 1;
        try
        {

            conn = new OdbcConnection(strConn);
            conn.Open();

            for (int idx = 0; idx < lbItemSequence.Items.Count; idx++)
            {
                // Each item gets two audit entries: the text from Page_Load before its update, and
                // the new order and name after it.
                areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesBeforeOperation, DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                String result = lbItemSequence.Items[idx].Text.Remove(lbItemSequence.Items[idx].Text.LastIndexOf(' '));
                strsql = "Update subgroupmastersequence set Displayorder=? where subgroupid =?";
                valuesAfterOperation = "After Updated Record From subgroupmastersequence with Displayorder " + i + " and Name=" + lbItemSequence.Items[idx].Text;
                cmd = new OdbcCommand(strsql, conn);
                cmd.Parameters.AddWithValue("@DisplayOrder", i);
                cmd.Parameters.AddWithValue("@SubGroupId", lbItemSequence.Items[idx].Value);
                // If an OdbcException happens here, the loop stops at this item. Updates already
                // run are not undone in this method.
                cmd.ExecuteNonQuery();
                areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                i++;
            }

            // Builds "{NN}" plus the class text, padding one-digit orders with a zero. Order 3 and
            // class "Gold" give "{03}Gold", and order 12 gives "{12}Gold". The subquery takes the
            // display order of each class that customers use.
            strsql = "UPDATE PCUSTOMER SET CUSTOMERCLASSSEQUENCE = '{'+  case when len(cast(A.DISPLAYORDER as varchar)) = 1 then '0'+cast(A.DISPLAYORDER as varchar) else cast(A.DISPLAYORDER as varchar) end  +'}' + CUSTOMERCLASS FROM PCUSTOMER P,(SELECT DISTINCT DISPLAYORDER,SUBGROUPID FROM SUBGROUPMASTERSEQUENCE,PCUSTOMER WHERE SUBGROUPID=PCUSTOMER.CUSTOMERCLASSID)AS A  WHERE A.SUBGROUPID=P.CUSTOMERCLASSID";

            cmd = new OdbcCommand(strsql, conn);
            cmd.ExecuteNonQuery();

            strsql = "UPDATE PCUSTOMER SET CUSTOMERCLASSALIASSEQUENCE = '{'+  case when len(cast(A.DISPLAYORDER as varchar)) = 1 then '0'+cast(A.DISPLAYORDER as varchar) else cast(A.DISPLAYORDER as varchar) end  +'}' + CUSTOMERCLASSALIAS FROM PCUSTOMER P,(SELECT DISTINCT DISPLAYORDER,SUBGROUPID FROM SUBGROUPMASTERSEQUENCE,PCUSTOMER WHERE SUBGROUPID=PCUSTOMER.CUSTOMERCLASSID)AS A  WHERE A.SUBGROUPID=P.CUSTOMERCLASSID";

            cmd = new OdbcCommand(strsql, conn);
            cmd.ExecuteNonQuery();

            // A missing flag makes ToString throw NullReferenceException, which the OdbcException
            // catch does not handle.
            if (Session["flagIsDiffImport"].ToString() == "true")
            {
                strsql = "UPDATE DISTRIBUTORITEMCUSTOMER SET CUSTOMERCLASSSEQUENCE = '{'+  case when len(cast(A.DISPLAYORDER as varchar)) = 1 then '0'+cast(A.DISPLAYORDER as varchar) else cast(A.DISPLAYORDER as varchar) end  +'}' + CUSTOMERCLASS FROM DISTRIBUTORITEMCUSTOMER P,(SELECT DISTINCT DISPLAYORDER,SUBGROUPID FROM SUBGROUPMASTERSEQUENCE,DISTRIBUTORITEMCUSTOMER WHERE SUBGROUPID=DISTRIBUTORITEMCUSTOMER.CUSTOMERCLASSID)AS A  WHERE A.SUBGROUPID=P.CUSTOMERCLASSID";
                cmd = new OdbcCommand(strsql, conn);
                cmd.ExecuteNonQuery();

                strsql = "UPDATE DISTRIBUTORITEMCUSTOMER SET CUSTOMERCLASSALIASSEQUENCE = '{'+  case when len(cast(A.DISPLAYORDER as varchar)) = 1 then '0'+cast(A.DISPLAYORDER as varchar) else cast(A.DISPLAYORDER as varchar) end  +'}' + CUSTOMERCLASSALIAS FROM DISTRIBUTORITEMCUSTOMER P,(SELECT DISTINCT DISPLAYORDER,SUBGROUPID FROM SUBGROUPMASTERSEQUENCE,DISTRIBUTORITEMCUSTOMER WHERE SUBGROUPID=DISTRIBUTORITEMCUSTOMER.CUSTOMERCLASSID)AS A  WHERE A.SUBGROUPID=P.CUSTOMERCLASSID";

                cmd = new OdbcCommand(strsql, conn);
                cmd.ExecuteNonQuery();
            }

            // Binds the list again so every item shows its new stored "(n)".
            fillCombo();
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("CustomerClassSequence.aspx.cs:In btAdd_Click() Function", ex.ToString());
        }
        finally
        {
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }
        lbItemSequence.SelectedIndex = 0;
    }

    protected void btnUpdateDisp_Click(object sender, EventArgs e)
    {
        Session["ErrorLocation"] = "Error in CustomerClassSequence.aspx.cs:In btnUpdateDisp_Click()";
        Session["ErrorPosition"] = "Before Select Query";
        // Needs a selected item, because SelectedIndex -1 would throw. The name before the last
        // space is the lookup key.
        String result = lbItemSequence.Items[lbItemSequence.SelectedIndex].Text.Remove(lbItemSequence.Items[lbItemSequence.SelectedIndex].Text.LastIndexOf(' '));
        try
        {
            strsql = "SELECT ID,DISPLAYORDER FROM SUBGROUPMASTER, SUBGROUPMASTERSEQUENCE WHERE SUBGROUPMASTER.ID = SUBGROUPMASTERSEQUENCE.SUBGROUPID AND NAME=? AND GROUPID='CUSTOMERCLASS'";
            conn = new OdbcConnection(strConn);
            conn.Open();
            cmd = new OdbcCommand(strsql, conn);
            cmd.Parameters.AddWithValue("@Name", result);
            rdr = cmd.ExecuteReader();
            Session["ErrorPosition"] = "After cmd.ExecuteReader()";
            // If several rows share the name, the last row's Id and order are kept.
            while (rdr.Read())
            {
                Id = rdr["id"].ToString();
                DispOrder = rdr["DisplayOrder"].ToString();
            }
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("CustomerClassSequence.aspx.cs:In btnUpdateDisp_Click() Function", ex.ToString());
        }
        finally
        {
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }
        // If the lookup failed, DispOrder and Id are null and the URL carries empty values.
        String strURL = "SequenceDetails.aspx?GroupId=CUSTOMERCLASS&PageName=CustomerClassSequence&DispOrder=" + DispOrder + "&Id=" + Id;
        String strscript;
        strscript = "<Script language=javascript>mywin=window.open('','AddDisplayOrder','status=no,scrollbars=0,width=500,height=300,location=centre,top=200');mywin.location.href='" + strURL + "';mywin.focus();</script>";
        // Response.Write puts the script ahead of the page markup in the response.
        Response.Write(strscript);
    }

}
