/*
 * Edits a single UOMKey record in a popup window. An id in the query string puts the page in edit
 * mode, which loads that record; with no id the page adds a new record. Button access comes from a
 * per-login role XML file, whose node values are flattened into lbNodes and matched against
 * permission names. Saving first checks that no other record uses the same key text, and deleting
 * first checks that UOMMaster reports no Pitem references. After a successful save or delete, the
 * page writes script that clicks btnSelectedRecord in the opener window and then closes the popup.
 */
using System;
using System.Configuration;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Xml;
using System.Data.Odbc;

public partial class UOMKeyDetails : System.Web.UI.Page
{
    GenClass objGen = new GenClass();
    Export exp = new Export();
    /// <summary>
    /// These fields are recreated on every request, so each handler reads the id from the query
    /// string again.
    /// </summary>
    private string UOMKeyID = "";
    private string Formula = "";
    private string query = "";
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            errLabel.Text = "";
            if (!Page.IsPostBack)
            {
                lblHeading.Text = objGen.getLabelName("UOM").ToUpper();
                // Drops the last two characters of the heading, e.g. "UNITS" becomes "UNI Key"; a
                // heading shorter than two characters throws and is only logged.
                lblUOMKey.Text = lblHeading.Text.Substring(0, lblHeading.Text.Length - 2).ToUpper() + " Key";
                // The role file name is built from the login id, as
                // treeimgs\<LoginId>RoleAccess.XML; if the file is missing, the error is logged
                // and the buttons keep their markup defaults.
                XmlTextReader xmlreader = new XmlTextReader(HttpContext.Current.Server.MapPath("treeimgs\\" + (string)Session["LoginId"] + "RoleAccess.XML"));
                xmlreader.WhitespaceHandling = WhitespaceHandling.None;
                XmlDocument doc = new XmlDocument();
                doc.Load(xmlreader);

                xmlreader.Close();
                XmlNode node = doc.DocumentElement;

                AddWithChildren(node, 1);

                foreach (ListItem item in lbNodes.Items)
                {
                    // Either "UOMKEY - Add" or "UOMKEY - Edit" enables saving; only "UOMKEY -
                    // Delete" enables deleting.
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
                    }
                }
                {
                    // Columns are read by position, with 1 as the key text and 2 as the formula.
                    // The loaded key is kept in Session for the reference check in
                    // btnDelete_Click.
                    if (!string.IsNullOrEmpty(Request.QueryString["id"]))
                    {
                        UOMKeyID = Request.QueryString["id"];
                        DataSet Ds = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", "select * from UOMKey where ID='" + SqlLiteral(UOMKeyID) + "'");
                        if (Ds.Tables[0].Rows.Count > 0)
                        {
                            txtUOMKey.Text = Ds.Tables[0].Rows[0][1].ToString();
                            Session["UOMKey"] = txtUOMKey.Text;
                            Formula = Ds.Tables[0].Rows[0][2].ToString();
                            txtFormula.Text = Formula;
                        }
                    }
                    else
                    {
                        btnUpdate.Text = "Add";
                        btnDelete.Visible = false;
                    }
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
        // Both fields must be non-blank after trimming before any database work is done.
        if (txtUOMKey.Text.Trim() != "" && txtFormula.Text.Trim() != "")
        {
            query = "select count(*) from UOMKey where UOMKey = '" + SqlLiteral(txtUOMKey.Text) + "'";
            // A missing id is null, which also passes this test, so in add mode the clause becomes
            // ID <>'' and the count still covers every record.
            if (Request.QueryString["id"] != "")
            {
                query = query + " and ID <>'" + SqlLiteral(Request.QueryString["id"]) + "'";
            }

            // The count comes back as a string, and only the exact text "0" allows the save to
            // continue.
            string exist = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], query);

            if (exist == "0")
            {
                try
                {
                    query = "";

                    if (!string.IsNullOrEmpty(Request.QueryString["id"]))
                    {
                        UOMKeyID = Request.QueryString["id"];

                        // Markers are bound in order: key, then formula, then ID, matching the
                        // three AddWithValue calls below.
                        query = "Update UOMKey set UOMKey = ?,UOMFormula= ? WHERE ID =?";
                    }
                    else
                    {
                        // The insert gives no column list, so the key and formula are bound to the
                        // table's columns in order.
                        query = "Insert into UOMKey values(?,?)";
                    }

                    if (query != "")
                    {
                        OdbcConnection Conn = new OdbcConnection();
                        Conn.ConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];
                        Conn.Open();
                        OdbcCommand Cmd = new OdbcCommand(query, Conn);
                        Cmd.Parameters.AddWithValue("@UOMKey", txtUOMKey.Text);
                        Cmd.Parameters.AddWithValue("@UOMFormula", txtFormula.Text);
                        if (!string.IsNullOrEmpty(Request.QueryString["id"]))
                        {
                            Cmd.Parameters.AddWithValue("@ID", UOMKeyID ?? "");
                        }
                        Cmd.ExecuteNonQuery();
                        Cmd.Dispose();
                        Conn.Close();
                    }
                }
                catch (Exception ex)
                {
                    exp.WriteToLog("UOMKeyDetails.aspx.cs :btnUpdate_Click", ex.Message);
                    errLabel.Text = "Error while creating UOM Key Master,Error : " + ex.Message;
                }
                finally
                {
                    // The close script is written only when no error message was set, so a failed
                    // save leaves the popup open with the error shown.
                    if (errLabel.Text == "")
                    {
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
            // The check uses the key loaded in Page_Load, taken from Session, rather than the text
            // box, so unsaved edits do not affect it.
            query = "select count(*) from UOMMaster where UOMKey in(select distinct REPORTINGUOMID from pitem) and UOMKey is not null and UOMKey ='" + SqlLiteral((string)Session["UOMKey"]) + "'";
            string PMapping = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], query);
            if (PMapping == "0")
            {
                query = "Delete UOMKey where id =?";

                if (query != "")
                {
                    OdbcConnection Conn = new OdbcConnection();
                    Conn.ConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];
                    Conn.Open();
                    OdbcCommand Cmd = new OdbcCommand(query, Conn);
                    Cmd.Parameters.AddWithValue("@ID", UOMKeyID ?? "");
                    Cmd.ExecuteNonQuery();
                    Cmd.Dispose();
                    Conn.Close();
                }
            }
            else
            {
                errLabel.Text = "Can not delete " + lblHeading.Text.Substring(0, lblHeading.Text.Length - 2).ToUpper() + " Key as it is referenced by another table.";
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
    /// Walks the XML tree depth-first. It adds the Value of every node that has one, such as text
    /// nodes, and descends only into element nodes.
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
                XmlNode child;
                for (child = xnod.FirstChild; child != null; child = child.NextSibling)
                    AddWithChildren(child, intLevel + 1);
            }
        }
    }
    /// <summary>
    /// Doubles each single quote so the value can sit inside a quoted SQL literal, e.g. "it's"
    /// becomes "it''s"; null becomes an empty string.
    /// </summary>
    private static string SqlLiteral(string value)
    {
        return (value ?? "").Replace("'", "''");
    }
    protected void btnCancel_Click(object sender, EventArgs e)
    {
        // Closes the popup without saving and without refreshing the opener.
        Response.Write("<script language='javascript'> {self.window.close();} </script>");
    }
}
