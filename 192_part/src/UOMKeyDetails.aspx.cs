/*
 * Popup that adds, edits or deletes one UOM key and its formula. Page_Load reads the logged-in
 * user's role-access XML to enable buttons, and loads the record when an id is in the query
 * string; with no id it switches to add mode. Update checks the key is unique before a
 * parameterized update or insert, and Delete first checks the key is not referenced. On success,
 * both write script that clicks btnSelectedRecord in the opener, so the caller's grid reloads, and
 * then closes the popup.
 */
using System;
using System.Data;
using System.Configuration;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Xml;
using System.Data.Odbc;
using System.Data;

public partial class UOMKeyDetails : System.Web.UI.Page
{
    GenClass objGen = new GenClass();
    Export exp = new Export();
    /// <summary>
    /// These are reset on every request, so the handlers read the id from the query string again.
    /// </summary>
    string UOMKeyID = "";
    string Formula = "";
    string query = "";

    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            errLabel.Text = "";
            if (Page.IsPostBack == false)
            {
                lblHeading.Text = objGen.getLabelName("UOM").ToUpper();
                lblUOMKey.Text = (lblHeading.Text.Substring(0,lblHeading.Text.Length-2)).ToUpper()+" Key";

                // The file path is built from the login id under treeimgs. A missing file throws,
                // the catch logs it, and the buttons keep their markup defaults.
                XmlTextReader reader = new XmlTextReader(HttpContext.Current.Server.MapPath("treeimgs\\" + (string)Session["LoginId"] + "RoleAccess.XML"));
                reader.WhitespaceHandling = WhitespaceHandling.None;
                XmlDocument doc = new XmlDocument();
                doc.Load(reader);
                reader.Close();
                XmlNode node = doc.DocumentElement;
                // Flattens every text value in the XML into lbNodes, and the loop below matches
                // whole entries exactly.
                AddWithChildren(node, 1);
                foreach (ListItem li in lbNodes.Items)
                {
                    switch (li.ToString())
                    {
                        // Either Add or Edit access enables the update button; entries not listed
                        // here are ignored.
                        case "UOMKEY - Add":
                            btnUpdate.Enabled = true;
                            break;
                        case "UOMKEY - Edit":
                            btnUpdate.Enabled = true;
                            break;
                        case "UOMKEY - Delete":
                            btnDelete.Enabled = true;
                            break;


                    }
                }

                // A missing or empty id sets the page up for adding a new key.
                if (!string.IsNullOrEmpty(Request.QueryString["id"]))
                {
                    // Columns 1 and 2 of the row are taken as the key and the formula. The key is
                    // kept in Session for Delete's reference check.
                    UOMKeyID = Request.QueryString["id"];
                    DataSet dsCategory = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", "select * from UOMKey where ID='" + EscapeSql(UOMKeyID) + "'");
                    if (dsCategory.Tables[0].Rows.Count > 0)
                    {
                        txtUOMKey.Text = (string)dsCategory.Tables[0].Rows[0][1].ToString();
                        Session["UOMKey"] = txtUOMKey.Text;
                        Formula = dsCategory.Tables[0].Rows[0][2].ToString();
                        txtFormula.Text = Formula;
                    }
                }
                else
                {
                    // Add mode: the update button inserts instead, and Delete is hidden.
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
        // Both fields are required after trimming, but the untrimmed text is what gets stored.
        if (txtUOMKey.Text.Trim() != "" && txtFormula.Text.Trim()!="")
        {
            // A missing id is not equal to "", so the exclusion is still appended, and
            // EscapeSql(null) makes it ID <>''.
            query = "select count(*) from UOMKey where UOMKey = '" + EscapeSql(txtUOMKey.Text) + "'";
            if (Request.QueryString["id"] != "")
            {
                query = query +" and ID <>'" + EscapeSql(Request.QueryString["id"]) + "'";
            }
            string retval = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"],query);
            // "0" means no other record uses this key.
            if (retval == "0")
            {

                try
                {
                    query = "";
                    if (!string.IsNullOrEmpty(Request.QueryString["id"]))
                    {
                        UOMKeyID = Request.QueryString["id"];
                        // ODBC binds ? markers by position, so parameters must be added as key,
                        // formula, id; their names are ignored.
                        query = "Update UOMKey set UOMKey = ?,UOMFormula= ? WHERE ID =?";
                    }
                    else
                    {
                        // Supplies two values in the table's column order.
                        query = "Insert into UOMKey values(?,?)";
                    }
                    if (query != "")
                    {
                        OdbcConnection con = new OdbcConnection();
                        con.ConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];
                        con.Open();
                        OdbcCommand cmd = new OdbcCommand(query, con);
                        cmd.Parameters.AddWithValue("@UOMKey", txtUOMKey.Text);
                        cmd.Parameters.AddWithValue("@UOMFormula", txtFormula.Text);
                        if (!string.IsNullOrEmpty(Request.QueryString["id"]))
                        {
                            // Added only in edit mode, so the count matches the three markers of
                            // the UPDATE.
                            cmd.Parameters.AddWithValue("@ID", UOMKeyID ?? "");
                        }
                        cmd.ExecuteNonQuery();
                        cmd.Dispose();
                        con.Close();
                    }

                }
                catch (Exception ex)
                {
                    exp.WriteToLog("UOMKeyDetails.aspx.cs :btnUpdate_Click", ex.Message);
                    errLabel.Text = "Error while creating UOM Key Master,Error : " + ex.Message;
                }
                finally
                {
                    // Runs after both success and a caught error; an empty label means success, so
                    // the opener is refreshed and the popup closes.
                    if (errLabel.Text == "")
                    {
                        Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('btnSelectedRecord').click(); }</script>");
                        Response.Write("<script language='javascript' type='text/javascript'> { self.window.close(); }</script>");
                    }
                }
            }
            else
            {
                // Returns with the popup still open so the key can be corrected.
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
            // Uses the key saved at load time and counts UOMMaster rows with that key whose key
            // also appears among pitem REPORTINGUOMID values.
            query = "select count(*) from UOMMaster where UOMKey in(select distinct REPORTINGUOMID from pitem) and UOMKey is not null and UOMKey ='"+EscapeSql((string)Session["UOMKey"])+"'";
            string retVal = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], query);
            if (retVal == "0")
            {
                query = "Delete UOMKey where id =?";
                if (query != "")
                {
                    OdbcConnection con = new OdbcConnection();
                    con.ConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];
                    con.Open();
                    OdbcCommand cmd = new OdbcCommand(query, con);
                    cmd.Parameters.AddWithValue("@ID", UOMKeyID ?? "");
                    cmd.ExecuteNonQuery();
                    cmd.Dispose();
                    con.Close();
                }

            }
            else
            {
                // A non-empty label stops the finally block from closing the popup.
                errLabel.Text = "Can not delete " + (lblHeading.Text.Substring(0,lblHeading.Text.Length-2)).ToUpper() + " Key as it is referenced by another table.";
            }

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
    /// Only non-element nodes such as text have a Value, so only they are listed. Recursion
    /// descends only through element children.
    /// </summary>
    private void AddWithChildren(XmlNode xnod, int intLevel)
    {
        if (xnod.Value != null)
        {
            lbNodes.Items.Add(xnod.Value);
        }
        if (xnod.NodeType == XmlNodeType.Element)
        {
            if (xnod.HasChildNodes)
            {
                for (XmlNode cnod = xnod.FirstChild; cnod != null; cnod = cnod.NextSibling)
                {
                    AddWithChildren(cnod, intLevel + 1);
                }
            }
        }
    }
    protected void btnCancel_Click(object sender, EventArgs e)
    {
        // Closes the popup without refreshing the opener.
        Response.Write("<script language='javascript'> {self.window.close();} </script>");
    }

    /// <summary>
    /// Doubles single quotes; null becomes an empty string.
    /// </summary>
    private static string EscapeSql(string value)
    {
        return value == null ? "" : value.Replace("'", "''");
    }
}
