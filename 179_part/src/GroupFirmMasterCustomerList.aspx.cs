/*
 * Lets a logged-in user attach customers to a group firm, with every query scoped to the customers
 * that fnGetCustomersOnly returns for the session's login id. The first load fills the firm
 * dropdown. Every request then reads a per-user role XML file and enables Update only when it
 * grants edit access. Get List binds that user's customers into the grid. Update, in one
 * transaction, first strips the selected firm from all of those customers and then assigns it to
 * each checked row. The handlers share one OdbcConnection field, and each handler opens and closes
 * it itself.
 */
using System;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.Data.Odbc;
using System.Configuration;
using System.Xml;

public partial class GroupFirmMasterCustomerList : System.Web.UI.Page
{
    GenClass objGen = new GenClass();
    Export exp = new Export();
    AreaTree auditTrail = new AreaTree();
    /// <summary>
    /// Read from AppSettings on every request; conn is rebuilt from it in Page_Load before any
    /// handler runs.
    /// </summary>
    string strConn;
    string strSqlQuery;
    OdbcConnection conn;
    DataSet dSet;
    TextBox txtBox;
    string strLoginId;

    protected void Page_Load(object sender, System.EventArgs e)
    {

        // The button is disabled in the browser and the postback is then fired by script, because
        // a disabled button would not submit itself; this stops double clicks from sending two
        // requests.
        btnGetList.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnGetList, string.Empty));
        btnUpdate.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnUpdate, string.Empty));
        btnReset.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnReset, string.Empty));
        strConn = ConfigurationSettings.AppSettings["ConnectionString"];
        strLoginId = (string)(Session["LoginId"]);

        // Created on every request but not opened here; each database step opens it and closes it
        // in its own finally block.
        conn = new OdbcConnection(strConn);
       
        if (!IsPostBack)
        {
            try
            {
                dSet = new DataSet();
                // The dropdown gets two sets of firms: those already assigned to this login's
                // customers, and master firms that no PCustomer row references yet.
                OdbcDataAdapter da = new OdbcDataAdapter(
                    @"select distinct GroupFirmId as Id,FIRMNAME as NAME from PCustomer inner join (Select distinct customerid as Custid from fnGetCustomersOnly(?)) as customers on PCustomer.CustomerId = customers.Custid and  GroupFirmId != '' union SELECT ID, NAME FROM GROUPFIRMMASTER where id not in (select distinct GroupFirmId from PCustomer where GroupFirmId != null or GroupFirmId != '')", conn);
                // ODBC binds "?" placeholders by position, so the parameter name is ignored and
                // the order of AddWithValue calls must match the order of the placeholders. A
                // missing login id is sent as an empty string.
                da.SelectCommand.Parameters.AddWithValue("@LoginId", strLoginId ?? string.Empty);
                conn.Open();
                // A timeout of 0 lets the fill wait without limit.
                da.SelectCommand.CommandTimeout = 0;
                da.Fill(dSet);
                conn.Close();
                ddlFirmList.DataSource = dSet;
                ddlFirmList.DataValueField = "Id";
                ddlFirmList.DataTextField = "Name";
                ddlFirmList.DataBind();
            }
            catch (Exception exc)
            {
                exp.WriteToLog("GroupFirmMasterCustomerList: btnUpdate_Click()", exc.ToString());
            }
            finally
            {
                if (conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }
            }
        }
       
        //For Reading all controlnames from RoleAccess.XML file using xmlTreeReader in order to 
        //enable or disable the Update button

        string appData = HttpContext.Current.Server.MapPath(@"treeimgs\" + (string)(Session["LoginId"]) + "RoleAccess.XML");
        // The role file path is built from the login id, so each user has a separate file under
        // treeimgs. This runs on postbacks as well, so btnUpdate is re-enabled before any click
        // handler checks it.
        XmlTextReader reader = new XmlTextReader(appData);
        reader.WhitespaceHandling = WhitespaceHandling.None;
        XmlDocument doc = new XmlDocument();
        doc.Load(reader);
        reader.Close();

        XmlNode node = doc.DocumentElement;
        AddWithChildren(node, 1);
        // The listbox holds the flattened text of the role file, and a single exact entry grants
        // edit rights. The code only ever sets Enabled to true, so any other case keeps the
        // button's existing state.
        foreach (ListItem lstItem in lbNodes.Items)
        {
            string Str = lstItem.ToString();
            switch (Str)
            {
                case "Firm Master Customer List - Edit":
                    btnUpdate.Enabled = true;
                    break;
            }
        }

        
    }

    /// <summary>
    /// Walks the XML depth first and adds each node's Value to lbNodes. Elements have a null Value,
    /// so only their text children are added. For example, &lt;root&gt;&lt;a&gt;Firm Master
    /// Customer List - Edit&lt;/a&gt;&lt;/root&gt; adds that one string.
    /// </summary>
    private void AddWithChildren(XmlNode xnod, int intLevel)
    {
        string s = new string(' ', 2 * intLevel);
        string k = xnod.Value;
        if (null != k)
        {
            k = k.ToString();
            lbNodes.Items.Add(k);
        }
        if (xnod.NodeType == XmlNodeType.Element)
        {
            XmlNamedNodeMap attrColl = xnod.Attributes;
            foreach (XmlNode xn in attrColl)
            {
            }
            if (xnod.HasChildNodes)
            {
                for (XmlNode xn = xnod.FirstChild; xn != null; xn = xn.NextSibling)
                {
                    AddWithChildren(xn, intLevel + 1);
                }
            }
        }
    }

    protected void btnUpdate_Click(Object sender, EventArgs e)
    {
        // Page_Load runs before this handler, so Enabled already reflects the role file read on
        // this request.
        if (!btnUpdate.Enabled)
        {
            return;
        }
        OdbcTransaction trans = null;
        try
        {
            conn.Open();
            trans = conn.BeginTransaction();
            // Step one clears the selected firm from every customer this login can see. Step two
            // sets it again on the checked rows only. Example: customers C1 and C2 hold firm F1,
            // and the user checks C2 and C3; afterwards C2 and C3 hold F1 and C1 holds none.
            strSqlQuery = "UPDATE CUSTOMERMASTER SET GROUPFIRMID='' WHERE GROUPFIRMID= ? AND ID IN (Select distinct customerid from fnGetCustomersOnly(?))";
            OdbcCommand insertCommand = new OdbcCommand(strSqlQuery, conn, trans);
            insertCommand.Parameters.AddWithValue("@GroupFirmId", ddlFirmList.SelectedValue);
            insertCommand.Parameters.AddWithValue("@LoginId", strLoginId ?? string.Empty);
            insertCommand.ExecuteNonQuery();

            strSqlQuery = "UPDATE PCUSTOMER SET GROUPFIRMID ='' WHERE GROUPFIRMID = ? AND CustomerId IN (Select distinct customerid from fnGetCustomersOnly(?))";
            insertCommand = new OdbcCommand(strSqlQuery, conn, trans);
            insertCommand.Parameters.AddWithValue("@GroupFirmId", ddlFirmList.SelectedValue);
            insertCommand.Parameters.AddWithValue("@LoginId", strLoginId ?? string.Empty);
            insertCommand.ExecuteNonQuery();

            // A missing session flag throws here, and the catch then rolls back everything done so
            // far.
            if (Session["flagIsDiffImport"].ToString() == "true")
            {
                strSqlQuery = "UPDATE DISTRIBUTORITEMCUSTOMER SET GROUPFIRMID ='' WHERE GROUPFIRMID = ? AND CustomerId IN (Select distinct customerid from fnGetCustomersOnly(?))";
                insertCommand = new OdbcCommand(strSqlQuery, conn, trans);
                insertCommand.Parameters.AddWithValue("@GroupFirmId", ddlFirmList.SelectedValue);
                insertCommand.Parameters.AddWithValue("@LoginId", strLoginId ?? string.Empty);
                insertCommand.ExecuteNonQuery();
            }

            // The audit call gets a connection string, not the transaction, so it is handed
            // nothing that ties it to the commit or rollback below.
            auditTrail.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID,
                (string)Session["UserId"],
                "Updated CustomerMaster", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));

            foreach (GridViewRow r in dgCustList.Rows)
            {
                CheckBox chBoxCustList = (CheckBox)(r.FindControl("cbCustList"));
                // The row's txtCust text box supplies the customer id used in the WHERE clauses
                // below.
                txtBox = (TextBox)(r.FindControl("txtCust"));
                if (chBoxCustList.Checked == true)
                {
                    strSqlQuery = "UPDATE CUSTOMERMASTER SET GROUPFIRMID=? WHERE ID = ? AND ID IN (Select distinct customerid from fnGetCustomersOnly(?))";
                    insertCommand = new OdbcCommand(strSqlQuery, conn, trans);
                    insertCommand.Parameters.AddWithValue("@GroupFirmId", ddlFirmList.SelectedValue);
                    insertCommand.Parameters.AddWithValue("@Id", txtBox.Text);
                    insertCommand.Parameters.AddWithValue("@LoginId", strLoginId ?? string.Empty);
                    insertCommand.ExecuteNonQuery();
                    // PCustomer also stores the firm's display name, taken from the dropdown text,
                    // so that it matches the selected id.
                    strSqlQuery = "UPDATE PCUSTOMER SET GROUPFIRMID=?,FIRMNAME = ? WHERE CustomerId = ? AND CustomerId IN (Select distinct customerid from fnGetCustomersOnly(?))";
                    insertCommand = new OdbcCommand(strSqlQuery, conn, trans);
                    insertCommand.Parameters.AddWithValue("@GroupFirmId", ddlFirmList.SelectedValue);
                    insertCommand.Parameters.AddWithValue("@FirmName", ddlFirmList.SelectedItem.Text);
                    insertCommand.Parameters.AddWithValue("@CustomerId", txtBox.Text);
                    insertCommand.Parameters.AddWithValue("@LoginId", strLoginId ?? string.Empty);
                    insertCommand.ExecuteNonQuery();

                    if (Session["flagIsDiffImport"].ToString() == "true")
                    {
                        strSqlQuery = "UPDATE DISTRIBUTORITEMCUSTOMER SET GROUPFIRMID=?,FIRMNAME = ? WHERE CustomerId = ? AND CustomerId IN (Select distinct customerid from fnGetCustomersOnly(?))";
                        insertCommand = new OdbcCommand(strSqlQuery, conn, trans);
                        insertCommand.Parameters.AddWithValue("@GroupFirmId", ddlFirmList.SelectedValue);
                        insertCommand.Parameters.AddWithValue("@FirmName", ddlFirmList.SelectedItem.Text);
                        insertCommand.Parameters.AddWithValue("@CustomerId", txtBox.Text);
                        insertCommand.Parameters.AddWithValue("@LoginId", strLoginId ?? string.Empty);
                        insertCommand.ExecuteNonQuery();
                    }
                    auditTrail.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID,
                        (string)Session["UserId"],
                        "Updated CustomerMaster", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                }
            }
            // Nothing is kept until this commit, so a failure on any row undoes the clearing step
            // as well.
            trans.Commit();
        }
        catch (Exception exc)
        {
            if (trans != null)
            {
                // The failure is rolled back and logged but not shown to the user.
                trans.Rollback();
            }
            exp.WriteToLog("GroupFirmMasterCustomerList: btnUpdate_Click()", exc.ToString());
        }
        finally
        {
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }
    }

    protected void btnGetList_Click(object sender, EventArgs e)
    {
        try
        {
            dSet = new DataSet();
            // Each row's name is party, area, licence type and licence number joined with commas,
            // for example "Acme,North,Retail,123". Flag marks customers that already carry a group
            // firm.
            OdbcDataAdapter objCmd2 = new OdbcDataAdapter(
                @"select customerid as id,party + ',' + AREA + ',' + LICENCETYPE + ',' + LicenceNo as name,case when GroupFirmId <> null OR GroupFirmId <> '' then 1 else null end as Flag from PCustomer inner join (Select distinct customerid as Custid from fnGetCustomersOnly(?)) as customers on PCustomer.CustomerId = customers.Custid order by party",
                conn);
            objCmd2.SelectCommand.Parameters.AddWithValue("@LoginId", strLoginId ?? string.Empty);
            conn.Open();
            objCmd2.SelectCommand.CommandTimeout = 0;
            // The table name "AllCustomer" is the only table in the DataSet, so binding the
            // DataSet itself shows it.
            objCmd2.Fill(dSet, "AllCustomer");
            conn.Close();
            dgCustList.DataSource = dSet;
            dgCustList.DataBind();

        }
        catch (Exception exc)
        {
            exp.WriteToLog("GroupFirmMasterCustomerList: btnUpdate_Click()", exc.ToString());
        }
        finally
        {
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }
    }

    protected void btnReset_Click(Object sender, EventArgs e)
    {
        try
        {
            // Binding null empties the grid, so a later Update finds no rows to check and only
            // runs its clearing step.
            dgCustList.DataSource = null;
            dgCustList.DataBind();
            // Setting -1 clears the selection, so the dropdown falls back to showing its first
            // item.
            ddlFirmList.SelectedIndex = -1;            
        }
        catch (Exception exc)
        {
            exp.WriteToLog("GroupFirmMasterCustomerList: btnReset_Click()", exc.ToString());
        }
    }
}
