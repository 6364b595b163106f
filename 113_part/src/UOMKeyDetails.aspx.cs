/*
 * Edits one row of the UOMKey table, which holds a key name and a formula, inside a popup window.
 * On the first request it flattens the user's role-access XML into the lbNodes list and enables
 * the Add/Edit or Delete buttons when matching entries appear. With an id in the query string it
 * loads that row and stores the key name in Session["UOMKey"]. Without an id it switches to Add
 * mode. Update rejects a key name already used by another row, then updates or inserts. Delete
 * refuses when the key is referenced. After a successful save or delete, a script clicks
 * btnSelectedRecord in the opener window and closes the popup.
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
using System.Xml.Xsl;


public class UOMKeyDetails : System.Web.UI.Page
{
    protected Label lblHeading;
    protected Label lblUOMKey;
    protected TextBox txtUOMKey;
    protected Label lblFormula;
    protected TextBox txtFormula;
    protected Label errLabel;
    protected Button btnUpdate;
    protected Button btnDelete;
    protected Button btnCancel;
    protected ListBox lbNodes;
    protected HtmlForm form1;

    GenClass objGen = new GenClass();
    Export exp = new Export();
    string UOMKeyID = "";
    string Formula = "";
    string query = "";

    private static string SqlText(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {

            // Cleared on every request because the finally blocks treat an empty errLabel as
            // success.
            errLabel.Text = "";
            if (!Page.IsPostBack)
            {
                lblHeading.Text = objGen.getLabelName("UOM").ToUpper();
                // Drops the last two characters of the heading and appends " Key".
                lblUOMKey.Text = lblHeading.Text.Substring(0, lblHeading.Text.Length - 2).ToUpper() + " Key";
                // Each login has its own file, named login id plus "RoleAccess.XML", in the
                // treeimgs folder.
                XmlTextReader reader = new XmlTextReader(HttpContext.Current.Server.MapPath("treeimgs\\" + Session["LoginId"] + "RoleAccess.XML"));
                reader.WhitespaceHandling = WhitespaceHandling.None;
                // With DTDs prohibited, a file that contains one makes Load throw; the catch logs
                // it and the buttons stay as the markup set them.
                reader.DtdProcessing = DtdProcessing.Prohibit;

                XmlDocument doc = new XmlDocument();
                doc.Load(reader);
                reader.Close();
                XmlNode docElement = doc.DocumentElement;
                // Starting at the document element, every text value in the tree becomes one list
                // item.
                AddWithChildren(docElement, 1);
                // Items must match exactly. Both the Add and Edit entries enable btnUpdate.
                foreach (ListItem item in lbNodes.Items)
                {
                    switch (item.ToString())
                    {
                        case "UOMKEY - Add":
                            btnUpdate.Enabled = true;
                            break;
                        case "UOMKEY - Edit":
                            btnUpdate.Enabled = true;
                            break;
                        case "UOMKEY - Delete":
                            btnDelete.Enabled = true;
                            break;
                        default:
                            break;
                    }
                }
                if (!string.IsNullOrEmpty(Request.QueryString["id"]))
                {
                    UOMKeyID = Request.QueryString["id"];
                    DataSet ds = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", "select * from UOMKey where ID='" + SqlText(UOMKeyID) + "'");
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        // Columns are read by position: index 1 is the key name and index 2 is the
                        // formula.
                        txtUOMKey.Text = ds.Tables[0].Rows[0][1].ToString();
                        // btnDelete_Click checks references by this key name, not by the id.
                        Session["UOMKey"] = txtUOMKey.Text;
                        Formula = ds.Tables[0].Rows[0][2].ToString();
                        txtFormula.Text = Formula;
                    }
                }
                else
                {
                    // Add mode: there is no row to delete.
                    btnUpdate.Text = "Add";
                    btnDelete.Visible = false;
                }
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("UOMKeyDetails.aspx.cs :Page_Load()", ex.Message);
        }
    }

    protected void btnUpdate_Click(object sender, EventArgs e)
    {
        query = "";
        errLabel.Text = "";
        // Both fields must be non-blank after trimming, but the untrimmed text is saved.
        if (txtUOMKey.Text.Trim() != "" && txtFormula.Text.Trim() != "")
        {
            query = "select count(*) from UOMKey where UOMKey = '" + SqlText(txtUOMKey.Text) + "'";
            // When id is absent the value is null, which is not "", so the clause still appears as
            // ID <>'' and excludes only rows with an empty ID.
            if (Request.QueryString["id"] != "")
            {
                query = query + " and ID <>'" + SqlText(Request.QueryString["id"]) + "'";
            }
            string strRes = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], query);
            // Only a count of exactly "0" allows the save; any other result is treated as a
            // duplicate key.
            if (strRes == "0")
            {
                try
                {
                    query = "";
                    // The presence of id decides between update and insert.
                    if (!string.IsNullOrEmpty(Request.QueryString["id"]))
                    {
                        UOMKeyID = Request.QueryString["id"];
                        query = "Update UOMKey set UOMKey = '" + SqlText(txtUOMKey.Text) + "',UOMFormula= '" + SqlText(txtFormula.Text) + "' WHERE ID ='" + SqlText(UOMKeyID) + "'";
                    }
                    else
                        query = "Insert into UOMKey values('" + SqlText(txtUOMKey.Text) + "','" + SqlText(txtFormula.Text) + "')";

                    if (query != "")
                    {
                        OdbcConnection conn = new OdbcConnection();
                        conn.ConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];
                        conn.Open();
                        OdbcCommand objCmd = new OdbcCommand(query, conn);
                        objCmd.ExecuteNonQuery();
                        objCmd.Dispose();
                        conn.Close();
                    }

                }
                catch (Exception ex)
                {
                    exp.WriteToLog("UOMKeyDetails.aspx.cs :btnUpdate_Click", ex.Message);
                    errLabel.Text = "Error while creating UOM Key Master,Error : " + ex.Message;
                }
                finally
                {
                    // Runs on success and on failure. On error errLabel holds the message, so the
                    // popup stays open to show it.
                    if (errLabel.Text == "")
                    {
                        // Clicking btnSelectedRecord in the opener lets the parent page refresh
                        // before this popup closes itself.
                        Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('btnSelectedRecord').click(); }</script>");
                        Response.Write("<script language='javascript' type='text/javascript'> { self.window.close(); }</script>");
                    }
                }
            }
            else
            {
                errLabel.Text = "Key Already Exists.";
                txtUOMKey.Focus();
                return;
            }
        }
        else
        {
            errLabel.Text = "Please Enter Key and Formula.";
            txtUOMKey.Focus();
        }
    }
    protected void btnDelete_Click(object sender, EventArgs e)
    {
        UOMKeyID = Request.QueryString["id"];
        try
        {
            // Counts UOMMaster rows whose UOMKey equals the key name saved in session and also
            // appears among pitem's REPORTINGUOMID values. Any such row blocks the delete.
            query = "select count(*) from UOMMaster where UOMKey in(select distinct REPORTINGUOMID from pitem) and UOMKey is not null and UOMKey ='" + SqlText((string)Session["UOMKey"]) + "'";
            String cnt = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], query);
            if (cnt == "0")
            {
                query = "Delete UOMKey where id ='" + SqlText(UOMKeyID) + "'";
                if (query != "")
                {
                    OdbcConnection conn = new OdbcConnection();
                    conn.ConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];
                    conn.Open();
                    OdbcCommand objCmd = new OdbcCommand(query, conn);
                    objCmd.ExecuteNonQuery();
                    objCmd.Dispose();
                    conn.Close();
                }
            }
            else errLabel.Text = "Can not delete " + lblHeading.Text.Substring(0, lblHeading.Text.Length - 2).ToUpper() + " Key as it is referenced by another table.";
        }
        catch (Exception ex)
        {
            exp.WriteToLog("UOMKeyDetails.aspx.cs :btnDelete_Click", ex.Message);
            errLabel.Text = "Error while Deleting UOM Key Master,Error : " + ex.Message;
        }
        finally
        {
            if (errLabel.Text == "")
            {
                Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('btnSelectedRecord').click(); }</script>");
                Response.Write("<script language='javascript' type='text/javascript'> { self.window.close(); }</script>");
            }
        }
    }

    /// <summary>
    /// Recursion adds each node's Value when it is non-null, as for text nodes, and descends only
    /// through element children. Attributes are not child nodes, so their values are never listed.
    /// intLevel only grows with depth and is not otherwise read.
    /// </summary>
    void AddWithChildren(XmlNode xnod, int intLevel)
    {
        XmlNode tempNode;

        String s = xnod.Value;
        if (s != null)
            lbNodes.Items.Add(s);

        if (xnod.NodeType == XmlNodeType.Element)
        {
            if (xnod.HasChildNodes)
            {
                for (tempNode = xnod.FirstChild; tempNode != null; tempNode = tempNode.NextSibling)
                {
                    AddWithChildren(tempNode, intLevel + 1);
                }
            }
        }
        return;
    }

    protected void btnCancel_Click(object sender, EventArgs e)
    {
        // Closes the popup without clicking the opener's button, so the parent page is not
        // refreshed.
        Response.Write("<script language='javascript'> {self.window.close();} </script>");
    }
}
