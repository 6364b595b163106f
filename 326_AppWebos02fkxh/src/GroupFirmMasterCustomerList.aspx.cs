/*
 * An ASP.NET page that assigns customers to a group firm. On first load it fills a firm dropdown
 * from an ODBC query scoped to the logged-in user's customers. On every request it reads a
 * per-user role XML file into a list box and enables Update when the edit entry is present. Get
 * List binds the user's customers into a grid, Update rewrites firm assignments in one
 * transaction, and Reset clears the grid and selection. The connection field is built in
 * Page_Load, so every click handler depends on Page_Load having run first.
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
using Excel = Microsoft.Office.Interop.Excel;

public partial class GroupFirmMasterCustomerList : System.Web.UI.Page
{
    Export exp = new Export();
    AreaTree auditTrail = new AreaTree();
    GenClass objGen = new GenClass();
    string strConn, strSqlQuery;
    /// <summary>
    /// Created anew on each request from the ConnectionString app setting; each handler opens and
    /// closes it itself.
    /// </summary>
    OdbcConnection conn;
    DataSet dSet;
    TextBox txtBox;
    /// <summary>
    /// Read from session on every load; a null value is passed to the queries as DBNull and also
    /// forms part of the role file name.
    /// </summary>
    string strLoginId;
    protected void Page_Load(object sender, EventArgs e)
    {
        // Disables the button in the browser and then posts back, so a second click cannot send
        // the same action again while the first is running.
        btnGetList.Attributes.Add("onclick", "this.disabled=true;" +
    ClientScript.GetPostBackEventReference(btnGetList, "").ToString());
        btnUpdate.Attributes.Add("onclick", "this.disabled=true;" +
    ClientScript.GetPostBackEventReference(btnUpdate, "").ToString());
        btnReset.Attributes.Add("onclick", "this.disabled=true;" +
    ClientScript.GetPostBackEventReference(btnReset, "").ToString());
         strConn = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
        strLoginId = (string)Session["LoginId"];
        conn = new OdbcConnection(strConn);
        
        try
        {
            // The firm list is filled only on first load; view state keeps the items on postback,
            // which Update relies on for SelectedValue and SelectedItem.
            if (Page.IsPostBack == false)
            {
                dSet = new DataSet();
                // The first half returns group firms already set on customers visible to this
                // login through fnGetCustomersOnly. The second half adds master firms whose id
                // does not appear among customers' GroupFirmId values, and UNION drops duplicate
                // Id/Name pairs.
                OdbcDataAdapter daGroupFirm = new OdbcDataAdapter(@"select distinct GroupFirmId as Id,FIRMNAME as NAME from PCustomer inner join
                (Select distinct customerid as Custid from fnGetCustomersOnly(?)) as customers on PCustomer.CustomerId = customers.Custid and 
                 GroupFirmId != ''
                union
                SELECT ID, NAME FROM GROUPFIRMMASTER where id not in (select distinct GroupFirmId from PCustomer where GroupFirmId != null or GroupFirmId != '')", conn);
                daGroupFirm.SelectCommand.Parameters.AddWithValue("@LoginId", (object)strLoginId ?? DBNull.Value);
                conn.Open();
                // A timeout of 0 lets the query run with no time limit.
                daGroupFirm.SelectCommand.CommandTimeout = 0;
                daGroupFirm.Fill(dSet);
                conn.Close();
                
                ddlFirmList.DataSource = dSet;
                ddlFirmList.DataValueField = "Id";
                ddlFirmList.DataTextField = "Name";
                ddlFirmList.DataBind();
            }
        }
        catch (Exception ex)
        {
            conn.Close();
            exp.WriteToLog("GroupFirmMasterCustomerList: btnUpdate_Click()", ex.ToString());
        }
        finally
        {
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }

        // This runs on every request, including postbacks, and sits outside the try block, so
        // errors while loading the role file are not logged by the catch above.
        XmlTextReader reader = new XmlTextReader(HttpContext.Current.Server.MapPath(@"treeimgs\" + strLoginId + "RoleAccess.XML"));

        reader.WhitespaceHandling = WhitespaceHandling.None;
        // Clearing the resolver on both the reader and the document stops external resources
        // referenced by the file from being fetched while loading.
        reader.XmlResolver = null;

        XmlDocument doc = new XmlDocument();
        doc.XmlResolver = null;

        doc.Load(reader);

        reader.Close();
        XmlNode rootNode = doc.DocumentElement;
        AddWithChildren(rootNode, 1);

        //Check for the Specific Form Name..
        foreach (ListItem li in lbNodes.Items)
        {
            // The item text must match the edit entry exactly; no case here ever disables
            // btnUpdate.
            switch (li.ToString())
            {

                case "Firm Master Customer List - Edit":
                    btnUpdate.Enabled = true;
                    break;
            }
        }
    }
    /// <summary>
    /// Depth-first walk that adds each node's Value when it is non-null, then recurses only into
    /// element children. Element nodes have a null Value, so for Role containing Form with text X,
    /// only X is added. Attributes are not children, so they are never visited.
    /// </summary>
    private void AddWithChildren(System.Xml.XmlNode xnod, int intLevel)
    {
        System.Xml.XmlNode xnodWorking;

        string s = (xnod.Value);

        if ((s != null))
        {
            lbNodes.Items.Add(s);
        }

        if (xnod.NodeType == System.Xml.XmlNodeType.Element)
        {
            if (xnod.HasChildNodes)
            {
                xnodWorking = xnod.FirstChild;
                while ((!(xnodWorking == null)))
                {
                    AddWithChildren(xnodWorking, intLevel + 1);
                    xnodWorking = xnodWorking.NextSibling;
                }

            }
        }
    }
   /// <summary>
   /// All writes share one transaction, so the clearing step and the reassignment commit together
   /// or not at all.
   /// </summary>
   protected void btnUpdate_Click(object sender, EventArgs e)
    {
        OdbcTransaction trans = null;
        try
        {
            conn.Open();
            trans = conn.BeginTransaction();
            // First removes the selected firm from every customer that currently has it, so rows
            // left unchecked lose the assignment and checked rows get it back below.
            strSqlQuery = @"UPDATE CUSTOMERMASTER SET GROUPFIRMID='' WHERE GROUPFIRMID= ?";
            OdbcCommand cmd = new OdbcCommand(strSqlQuery, conn, trans);
            cmd.Parameters.AddWithValue("@GroupFirmId", ddlFirmList.SelectedValue);
            cmd.ExecuteNonQuery();

            strSqlQuery = @"UPDATE PCUSTOMER SET GROUPFIRMID ='' WHERE GROUPFIRMID = ?";
            cmd = new OdbcCommand(strSqlQuery, conn, trans);
            cmd.Parameters.AddWithValue("@GroupFirmId", ddlFirmList.SelectedValue);
            cmd.ExecuteNonQuery();

            // The session value must be exactly the string true to include the distributor table;
            // if the key is absent, ToString throws and the transaction is rolled back.
            if (Session["flagIsDiffImport"].ToString() == "true")
            {
                strSqlQuery = @"UPDATE DISTRIBUTORITEMCUSTOMER SET GROUPFIRMID ='' WHERE GROUPFIRMID = ?";
                cmd = new OdbcCommand(strSqlQuery, conn, trans);
                cmd.Parameters.AddWithValue("@GroupFirmId", ddlFirmList.SelectedValue);
                cmd.ExecuteNonQuery();
            }
            // One audit entry is written for the clearing step and one more for each checked row.
            auditTrail.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"],
                                     Session.SessionID,
                                     (string)Session["UserId"],
                                     "Updated CustomerMaster",
                                     System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

            CheckBox chkbox;
            foreach (GridViewRow rows in dgCustList.Rows)
            {
               // Each grid row must hold cbCustList and txtCust; the text box supplies the
               // customer id used by every update for that row.
               chkbox = (CheckBox)rows.FindControl("cbCustList");
               txtBox = (TextBox)rows.FindControl("txtCust");
               if (chkbox.Checked)
                {
                    strSqlQuery = @"UPDATE CUSTOMERMASTER SET GROUPFIRMID=? WHERE ID = ?";
                    cmd = new OdbcCommand(strSqlQuery, conn, trans);
                    cmd.Parameters.AddWithValue("@GroupFirmId", ddlFirmList.SelectedValue);
                    // CUSTOMERMASTER is matched on ID, while the other two tables are matched on
                    // CustomerId, all using the same text box value.
                    cmd.Parameters.AddWithValue("@Id", txtBox.Text);
                    cmd.ExecuteNonQuery();
                    
                    strSqlQuery = @"UPDATE PCUSTOMER SET GROUPFIRMID=?,FIRMNAME = ? 
                                    WHERE CustomerId = ?";
                    cmd = new OdbcCommand(strSqlQuery, conn, trans);
                    cmd.Parameters.AddWithValue("@GroupFirmId", ddlFirmList.SelectedValue);
                    // The firm name is copied from the dropdown text, so these tables keep the
                    // name alongside the id.
                    cmd.Parameters.AddWithValue("@FirmName", ddlFirmList.SelectedItem.Text);
                    cmd.Parameters.AddWithValue("@CustomerId", txtBox.Text);
                    cmd.ExecuteNonQuery();

                    if (Session["flagIsDiffImport"].ToString() == "true")
                    {
                        strSqlQuery = @"UPDATE DISTRIBUTORITEMCUSTOMER SET GROUPFIRMID=?,FIRMNAME = ? 
                                    WHERE CustomerId = ?";
                        cmd = new OdbcCommand(strSqlQuery, conn, trans);
                        cmd.Parameters.AddWithValue("@GroupFirmId", ddlFirmList.SelectedValue);
                        cmd.Parameters.AddWithValue("@FirmName", ddlFirmList.SelectedItem.Text);
                        cmd.Parameters.AddWithValue("@CustomerId", txtBox.Text);
                        cmd.ExecuteNonQuery();
                    }

                    auditTrail.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"],
                                             Session.SessionID,
                                             (string)Session["UserId"],
                                             "Updated CustomerMaster",
                                             System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                }
            }
            // Reached only when every statement above succeeded; any exception skips the commit.
            trans.Commit();
        }
        catch (Exception ex)
        {
            if (trans != null)
            {
                // A failing rollback is swallowed so the original exception is the one that gets
                // logged.
                try { trans.Rollback(); } catch { }
            }
            conn.Close();
            exp.WriteToLog("GroupFirmMasterCustomerList: btnUpdate_Click()", ex.ToString());
        }
        finally
        {
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }
    }
    /// <summary>
    /// Lists the user's customers as party, area, licence type and licence number joined with
    /// commas, with Flag set to 1 when a group firm is set and null otherwise.
    /// </summary>
    protected void btnGetList_Click(object sender, EventArgs e)
    {
        try
        {
            dSet = new DataSet();
            OdbcDataAdapter daGetCustomer = new OdbcDataAdapter(@"select customerid as id,party + ',' + AREA + ',' + LICENCETYPE + ',' + LicenceNo as name,
case when GroupFirmId <> null OR GroupFirmId <> '' then 1 else null end as Flag from PCustomer inner join
(Select distinct customerid as Custid from fnGetCustomersOnly(?)) as customers on PCustomer.CustomerId = customers.Custid order by party", conn);
            daGetCustomer.SelectCommand.Parameters.AddWithValue("@LoginId", (object)strLoginId ?? DBNull.Value);
            conn.Open();
            daGetCustomer.SelectCommand.CommandTimeout = 0;
            // Without a DataMember, a DataSet source binds its first table, which here is
            // AllCustomer.
            daGetCustomer.Fill(dSet, "AllCustomer");
            conn.Close();
            
            dgCustList.DataSource = dSet;
            dgCustList.DataBind();
        }
        catch (Exception ex)
        {
            conn.Close();
            exp.WriteToLog("GroupFirmMasterCustomerList: btnUpdate_Click()", ex.ToString());
        }
        finally
        {
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }
    }
    protected void btnReset_Click(object sender, EventArgs e)
    {
        try
        {
            // Binding null empties the grid, and SelectedIndex -1 clears the dropdown selection
            // without reloading the firm list.
            dgCustList.DataSource = null;
            dgCustList.DataBind();
            ddlFirmList.SelectedIndex = -1;
        }
        catch (Exception ex)
        {
            exp.WriteToLog("GroupFirmMasterCustomerList: btnReset_Click()", ex.ToString());
        }
    }
}
