/*
 * Lets the user reorder customer classes and writes that order back to the database. fillCombo
 * loads each class into lbItemSequence as "Name (order)" with its id as value. The up and down
 * buttons, or a move passed in the oldDispOrder/newDispOrder/Id query string, change the list
 * order. btAdd_Click then numbers the items 1..n by list position, brackets each update with audit
 * log entries, and rebuilds the braced sequence strings on PCUSTOMER, and on
 * DISTRIBUTORITEMCUSTOMER when the session flag is "true". btnUpdateDisp_Click opens
 * SequenceDetails.aspx in a popup for the selected class.
 */
using System.Web;
using System.Web.UI;
using System.Web.SessionState;
using System;
using System.Data;
using System.Data.Odbc;
using System.Configuration;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

public partial class CustomerClassSequence : System.Web.UI.Page
{
    GenClass objGen = new GenClass();
    /// <summary>
    /// Id and DispOrder are set only by btnUpdateDisp_Click's lookup, like every field here they
    /// start empty again on each request.
    /// </summary>
    string strConn, strsql, DispOrder, Id;
    OdbcDataReader rdr;
    OdbcCommand cmd;
    string strCustClass;
    string oldItem;
    Report Move = new Report();
    /// <summary>
    /// Page fields are rebuilt on every request, so the last button direction is copied into
    /// Session to outlive the postback.
    /// </summary>
    string buttonClick = "";
    OdbcConnection conn = new OdbcConnection();
    Export exp = new Export();
    /// <summary>
    /// Set in Page_Load on every request and written to the audit log before each row update in
    /// btAdd_Click.
    /// </summary>
    string valuesBeforeOperation = "";
    string valuesAfterOperation = "";
    AreaTree areaObj = new AreaTree();
    protected void Page_Load(object sender, EventArgs e)
    {
        // These Session values record how far the request got; later steps overwrite them as they
        // run.
        Session["ErrorLocation"] = "Error in CustomerClassSequence.aspx.cs:In Page_Load()";
        Session["ErrorPosition"] = "Before call to fillCombo()";
        strConn = ConfigurationSettings.AppSettings["connectionstring"];
        // The save button starts disabled on every request; only a reorder (up, down or a valid
        // query-string move) enables it again.
        btAdd.Enabled = false;
        try
        {
        if (!Page.IsPostBack)
        {
          strCustClass = objGen.getLabelName("CUSTOMERCLASS");
            
          // Drops the last two characters of the label name. A name shorter than two characters
          // makes Substring throw, and the OdbcException catch below does not handle that.
          lblCustomerClassList.Text = strCustClass.Substring(0,(strCustClass.Length)-2) + " List:";
          
            fillCombo();
            // The query string carries a move as 1-based old and new positions plus the item id.
            // They are read with int.Parse, so non-numeric text throws outside the catch.
            string strOldDispordr = Request.QueryString["oldDispOrder"];
            string strNewDispOrder = Request.QueryString["newDispOrder"];
            string strId = Request.QueryString["Id"];
            if (strNewDispOrder != null)
            {
                // A new position past the end of the list is rejected with a message; zero or
                // negative positions are not checked here.
                if (int.Parse(strNewDispOrder) > lbItemSequence.Items.Count)
                {
                    lblErrorMsg.Text = "Display order should not greater than the number of Customer Class Sequences";
                }
                else
                {
                    // Item text is "Name (n)", so cutting at the last space leaves the name, which
                    // is relabelled with the new position. Only the moved item gets a new number;
                    // the others keep their old labels until fillCombo reloads after a save.
                    String strRowtext = (lbItemSequence.Items[int.Parse(strOldDispordr) - 1].Text).Remove((lbItemSequence.Items[int.Parse(strOldDispordr) - 1].Text).LastIndexOf(' '));
                    ListItem item = new ListItem(strRowtext + " (" + strNewDispOrder + ")", strId);
                    oldItem = (lbItemSequence.Items[int.Parse(strNewDispOrder) - 1].Text).Remove((lbItemSequence.Items[int.Parse(strNewDispOrder) - 1].Text).LastIndexOf(' '));
                    ListItem oldItem1 = new ListItem(oldItem + " (" + strOldDispordr + ")", strId);
                    // Moving down, e.g. 5 items, old 2, new 4: insert at index 4 first, then
                    // remove index 1, which leaves the item at index 3, position 4. Inserting
                    // before removing keeps index 4 pointing just past the target.
                    if ((int.Parse(strOldDispordr) - int.Parse(strNewDispOrder)) < 0)
                    {
                        lbItemSequence.Items.Insert(int.Parse(strNewDispOrder), item);
                        lbItemSequence.Items.RemoveAt(int.Parse(strOldDispordr) - 1);
                    }
                    else if ((int.Parse(strOldDispordr) - int.Parse(strNewDispOrder)) > 0)
                    {
                        // Moving up, e.g. old 4, new 2: remove index 3, then insert at index 1.
                        // Equal positions change nothing.
                        lbItemSequence.Items.RemoveAt(int.Parse(strOldDispordr) - 1);
                        lbItemSequence.Items.Insert(int.Parse(strNewDispOrder) - 1, item);
                    }

                    btAdd.Enabled = true;
                }
                
                Session["ErrorPosition"] = "After call to fillCombo()";
                lbItemSequence.SelectedIndex = 0;
              }
            }
            // On a postback oldItem is null because fields reset, so this text carries no item
            // name.
            valuesBeforeOperation = "Before Changes in CustomerClassSequence Record with Item" + oldItem;
        }
        
        catch (OdbcException ex)
        {
            // Only ODBC errors are logged here; parse and index errors from above propagate.
            exp.WriteToLog("CustomerClassSequence.aspx.cs:In Page_Load() Function", ex.ToString());
        }
    }
    void fillCombo()
    {
        Session["ErrorLocation"] = "Error in CustomerClassSequence.aspx.cs:In Page_Load()";
        Session["ErrorPosition"] = "Before binding lbCustomerClassSequence";
        try
        {
            // The SQL builds the "Name (order)" text that the rest of the page splits at its last
            // space. Rows come sorted by display order, so list position matches the stored order.
            lbItemSequence.DataSource = FillDropDown(@ConfigurationSettings.AppSettings["ConnectionString"], "select Name + ' ' + '(' +CAST(DisplayOrder AS varchar)+ ')' AS Name,Id, DisplayOrder from subgroupmaster, subgroupmastersequence where groupid='CUSTOMERCLASS' and subgroupmaster.id=subgroupmastersequence.subgroupid order by displayorder");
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
    /// Runs the SQL passed in TableName and returns the filled DataSet, reusing the same string as
    /// the table name. On an ODBC error it logs and returns the empty DataSet.
    /// </summary>
    public DataSet FillDropDown(string connectionString, string TableName)
    {
        Session["ErrorLocation"] = "Error in CustomerClassSequence.aspx.cs:In FillDropDown()";
        Session["ErrorPosition"] = "Before OdbcConnection";
        DataSet ds = new DataSet();

        OdbcConnection selectConnection = new OdbcConnection(connectionString);
        try
        {
            selectConnection.Open();
            string strSql;
            strSql = TableName;
            OdbcDataAdapter da = new OdbcDataAdapter(strSql, selectConnection);
            // A timeout of 0 lets the query run with no time limit.
            da.SelectCommand.CommandTimeout = 0;
            da.Fill(ds, TableName);
            Session["ErrorPosition"] = "After da.Fill()";
            selectConnection.Close();
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("CustomerClassSequence.aspx.cs:In FillDropDown() Function", ex.ToString());
        }
        finally
        {

            // Closes the connection if an exception left it open.
            if (selectConnection.State == System.Data.ConnectionState.Open)
            {
                selectConnection.Close();
            }
        }
        return ds;

    }

    /// <summary>
    /// reorderList is called with true for up and false for down.
    /// </summary>
    protected void btnRowsUP_Click(object sender, EventArgs e)
    {
        btAdd.Enabled = true;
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
    /// Writes position i+1 as DisplayOrder for each item's id, then refreshes the copied sequence
    /// strings and reloads the list.
    /// </summary>
    protected void btAdd_Click(object sender, EventArgs e)
    {
        Session["ErrorLocation"] = "Error in CustomerClassSequence.aspx.cs:In btAdd_Click()";
        Session["ErrorPosition"] = "Before Updation in subgroupmaster Table";

        string strLableName = Convert.ToString(Session["sessbuttonClick"]);
        int intI = 1;
        try
        {
            conn = new OdbcConnection(strConn);
            conn.Open();
            // E.g. 3 items get orders 1, 2 and 3. Each update sits between a before entry and an
            // after entry in the audit log.
            for (int i = 0; i < lbItemSequence.Items.Count; i++)
            {
                //Insert the before update record and after update record into Audit Log
                areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesBeforeOperation, System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                strsql = "Update subgroupmastersequence set Displayorder=? where subgroupid =?";
                valuesAfterOperation = "After Updated Record From subgroupmastersequence with Displayorder " + intI + " and Name=" + lbItemSequence.Items[i].Text;
                cmd = new OdbcCommand(strsql, conn);
                // ODBC placeholders are positional "?", so parameters must be added in the same
                // order as the ? marks; their names are ignored.
                cmd.Parameters.AddWithValue("@Displayorder", intI.ToString());
                cmd.Parameters.AddWithValue("@subgroupid", lbItemSequence.Items[i].Value);
                cmd.ExecuteNonQuery();

                areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                intI++;
            }
            // Copies the new order into PCUSTOMER as '{' + the order padded to two digits + '}' +
            // the class name: order 7 gives "{07}X" and 12 gives "{12}X". It must run after the
            // loop so it reads the new orders.
            strsql = "UPDATE PCUSTOMER SET CUSTOMERCLASSSEQUENCE = '{'+  case when len(cast(A.DISPLAYORDER as varchar)) = 1 then '0'+cast(A.DISPLAYORDER as varchar) else cast(A.DISPLAYORDER as varchar) end  +'}' + CUSTOMERCLASS FROM PCUSTOMER P,(SELECT DISTINCT DISPLAYORDER,SUBGROUPID FROM SUBGROUPMASTERSEQUENCE,PCUSTOMER WHERE SUBGROUPID=PCUSTOMER.CUSTOMERCLASSID)AS A  WHERE A.SUBGROUPID=P.CUSTOMERCLASSID";
            cmd = new OdbcCommand(strsql, conn);
            cmd.ExecuteNonQuery();

            // Same rebuild for the alias column, prefixed with the same padded order.
            strsql = "UPDATE PCUSTOMER SET CUSTOMERCLASSALIASSEQUENCE = '{'+  case when len(cast(A.DISPLAYORDER as varchar)) = 1 then '0'+cast(A.DISPLAYORDER as varchar) else cast(A.DISPLAYORDER as varchar) end  +'}' + CUSTOMERCLASSALIAS FROM PCUSTOMER P,(SELECT DISTINCT DISPLAYORDER,SUBGROUPID FROM SUBGROUPMASTERSEQUENCE,PCUSTOMER WHERE SUBGROUPID=PCUSTOMER.CUSTOMERCLASSID)AS A  WHERE A.SUBGROUPID=P.CUSTOMERCLASSID";
            cmd = new OdbcCommand(strsql, conn);
            cmd.ExecuteNonQuery();

            // The Session flag must be present: ToString on a missing value throws
            // NullReferenceException, which this handler does not catch.
            if (Session["flagIsDiffImport"].ToString() == "true")
            {
                strsql = "UPDATE DISTRIBUTORITEMCUSTOMER SET CUSTOMERCLASSSEQUENCE = '{'+  case when len(cast(A.DISPLAYORDER as varchar)) = 1 then '0'+cast(A.DISPLAYORDER as varchar) else cast(A.DISPLAYORDER as varchar) end  +'}' + CUSTOMERCLASS FROM DISTRIBUTORITEMCUSTOMER P,(SELECT DISTINCT DISPLAYORDER,SUBGROUPID FROM SUBGROUPMASTERSEQUENCE,DISTRIBUTORITEMCUSTOMER WHERE SUBGROUPID=DISTRIBUTORITEMCUSTOMER.CUSTOMERCLASSID)AS A  WHERE A.SUBGROUPID=P.CUSTOMERCLASSID";
                cmd = new OdbcCommand(strsql, conn);
                cmd.ExecuteNonQuery();

                strsql = "UPDATE DISTRIBUTORITEMCUSTOMER SET CUSTOMERCLASSALIASSEQUENCE = '{'+  case when len(cast(A.DISPLAYORDER as varchar)) = 1 then '0'+cast(A.DISPLAYORDER as varchar) else cast(A.DISPLAYORDER as varchar) end  +'}' + CUSTOMERCLASSALIAS FROM DISTRIBUTORITEMCUSTOMER P,(SELECT DISTINCT DISPLAYORDER,SUBGROUPID FROM SUBGROUPMASTERSEQUENCE,DISTRIBUTORITEMCUSTOMER WHERE SUBGROUPID=DISTRIBUTORITEMCUSTOMER.CUSTOMERCLASSID)AS A  WHERE A.SUBGROUPID=P.CUSTOMERCLASSID";
                cmd = new OdbcCommand(strsql, conn);
                cmd.ExecuteNonQuery();
            }
                // Reloads so every label shows its new number.
                fillCombo();
            
        }

        catch (OdbcException ex)
        {
            exp.WriteToLog("CustomerClassSequence.aspx.cs:In btAdd_Click() Function", ex.ToString());

        }
        finally
        {

            if (conn.State == System.Data.ConnectionState.Open)
            {
                conn.Close();
            }
        }
        lbItemSequence.SelectedIndex = 0;
    }

    /// <summary>
    /// Looks up the selected class's id and display order by name, then writes script that opens
    /// SequenceDetails.aspx in a popup with them.
    /// </summary>
    protected void btnUpdateDisp_Click(object sender, EventArgs e)
    {
        Session["ErrorLocation"] = "Error in CustomerClassSequence.aspx.cs:In btnUpdateDisp_Click()";
        Session["ErrorPosition"] = "Before Select Query";
        if (lbItemSequence.SelectedIndex < 0)
        {
            return;
        }
        // The class name is the item text cut at its last space.
        string strLableName = (lbItemSequence.Items[lbItemSequence.SelectedIndex].Text).Remove((lbItemSequence.Items[lbItemSequence.SelectedIndex].Text).LastIndexOf(' '));
        try
        {
            strsql = "SELECT ID,DISPLAYORDER FROM SUBGROUPMASTER, SUBGROUPMASTERSEQUENCE "
                    + "WHERE SUBGROUPMASTER.ID = SUBGROUPMASTERSEQUENCE.SUBGROUPID "
                    + "AND NAME=? AND GROUPID='CUSTOMERCLASS'";
            conn = new OdbcConnection(strConn);
            conn.Open();
            cmd = new OdbcCommand(strsql, conn);
            cmd.Parameters.AddWithValue("@Name", strLableName);
            rdr = cmd.ExecuteReader();
            Session["ErrorPosition"] = "After cmd.ExecuteReader()";
            // If several classes share the name, the last row read wins. If none match, Id and
            // DispOrder stay null and the URL carries empty values.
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

            if (conn.State == System.Data.ConnectionState.Open)
            {
                conn.Close();
            }
        }
        String url = "SequenceDetails.aspx?GroupId=CUSTOMERCLASS" + "&PageName=CustomerClassSequence" + "&DispOrder=" + DispOrder + "&Id=" + Id;
        String strScript = "<Script language=javascript>mywin=window.open('','AddDisplayOrder','status=no,scrollbars=0,width=500,height=300,location=centre,top=200');mywin.location.href='" + url + "';mywin.focus();</script>";
        Response.Write(strScript);
    }
}
