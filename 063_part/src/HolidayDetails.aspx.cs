/*
 * Shows one holiday record in a pop-up window and adds, updates or deletes it in HolidayMaster
 * over ODBC. On the first load, Page_Load reads a per-login XML file and fills lbNodes through
 * AddWithChildren, and the texts in lbNodes decide which buttons are enabled. The "id"
 * query-string value picks the mode: with an id the record is loaded for editing, and without one
 * the page is set up to add a record for today. After a write succeeds, the click handlers click
 * btnSelectedRecord in the opener window and then close the pop-up.
 */
using System;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Xml;
using System.Data.Odbc;

public partial class HolidayDetails : System.Web.UI.Page
{
    /// <summary>
    /// Helper objects: rpt formats the month name for the date label, and exp writes the error log.
    /// </summary>
    GenClass objGen = new GenClass();
    Report rpt = new Report();
    Export exp = new Export();

    string HolidayID = "";
    string query = "";
    string strConn = "";
    string strSqlConn = "";
    string strLoginId = "";
    /// <summary>
    /// Shared command used only by the first-load SELECT, so its single parameter is added once per
    /// request.
    /// </summary>
    OdbcCommand cm = new OdbcCommand();
    bool isLevel;
    DateTime datetime;
    OdbcConnection con;
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {


            strConn = System.Configuration.ConfigurationSettings.AppSettings["connectionstring"];
            strSqlConn = System.Configuration.ConfigurationSettings.AppSettings["SqlConnectionString"];
            strLoginId = (string)Session["LoginId"];

            // A new connection is made on every request, and the finally block closes it. Calling
            // Close on a connection that was never opened does nothing.
            con = new OdbcConnection(strConn);
            errLabel.Text = "";

            if (Page.IsPostBack == false)
            {
                txtRemarks.Focus();

                datetime = System.DateTime.Today;

                // Builds the date as day, dash, month text from rpt.getMonthInWords, dash, year.
                // When there is no id, this label text is the date value that btnUpdate_Click
                // inserts.
                lblFromDt.Text = datetime.Day + "-" + rpt.getMonthInWords(datetime.Month) + "-" + datetime.Year;
                ViewState["isLevel"] = null;
                // The role file is chosen by the session LoginId, as
                // treeimgs\<LoginId>RoleAccess.XML under the application root. If the file is
                // missing, the exception goes to the outer catch and is shown in errLabel.
                XmlTextReader tr = new XmlTextReader(System.Web.HttpContext.Current.Server.MapPath(@"treeimgs\" + (string)Session["LoginId"] + @"RoleAccess.XML"));

                tr.WhitespaceHandling = WhitespaceHandling.None;
                tr.XmlResolver = null;
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(tr);
                tr.Close();

                // Add the tree node XML to the list box.
                XmlNode xnod = doc.DocumentElement;
                AddWithChildren(xnod, 1);

                // Access is granted by exact text match on node values. Both "Holiday - Add" and
                // "Holiday - Update" enable btnUpdate, because one button does the insert or the
                // update depending on the mode.
                foreach (ListItem item in lbNodes.Items)
                {
                    switch (item.ToString())
                    {
                        case "Holiday - Add":
                            btnUpdate.Enabled = true;
                            break;
                        case "Holiday - Update":
                            btnUpdate.Enabled = true;
                            break;
                        case "Holiday - Delete":
                            btnDelete.Enabled = true;
                            break;
                    }

                }
                // Edit mode. The stored Date and Remarks replace the defaults, and a NULL column
                // keeps the default value.
                if (!string.IsNullOrEmpty(Request.QueryString["id"]))
                {
                    lblFromDt.Enabled = false;
                    HolidayID = Request.QueryString["id"];
                    con.Open();
                    OdbcDataReader dr;
                    cm.Connection = con;
                    Session["ErrorPosition"] = "Before SELECT Query";
                    cm.CommandText = "select Date, Remarks from HolidayMaster where Id = ?";
                    // ODBC binds "?" placeholders by position, so the parameter name is not used
                    // to match.
                    cm.Parameters.AddWithValue("@Id", Request.QueryString["id"]);
                    dr = cm.ExecuteReader();
                    if (dr.Read())
                    {
                        try
                        {
                            if (dr["Date"] != System.DBNull.Value)
                                lblFromDt.Text = dr["Date"].ToString();

                            if (dr["Remarks"] != System.DBNull.Value)
                                txtRemarks.Text = dr["Remarks"].ToString();

                        }
                        catch (Exception ex)
                        { }
                    }
                    dr.Close();
                }
                else
                {
                    // Add mode. There is no record to delete, so the Delete button is hidden.
                    btnUpdate.Text = "Add";
                    btnDelete.Visible = false;
                }
                ViewState["isLevel"] = isLevel;
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("HolidayDetails.aspx.cs :Page_Load", ex.Message);
            errLabel.Text = "Error while loading Holiday Master,Error : " + ex.Message;
        }
        finally
        {
            if (con != null)
                con.Close();
        }
    }

    

    /// <summary>
    /// Walks the XML tree depth first and adds every node whose Value is not null to lbNodes.
    /// Element nodes have a null Value, so mostly text content ends up in the list, in document
    /// order.
    /// </summary>
    private void AddWithChildren(XmlNode xnod, int intLevel)
    {

        string strIndent = new string(' ', 2 * intLevel);
        string strNode;


        strNode = (string)xnod.Value;

        if (strNode != null)
            lbNodes.Items.Add(strNode);

        if (xnod.NodeType == XmlNodeType.Element)
        {
            XmlNamedNodeMap named_node_map = xnod.Attributes;

            foreach (XmlNode attrib_node in named_node_map)
            {
            }

            // Add the child nodes.
            if (xnod.HasChildNodes)
            {
                for (XmlNode child = xnod.FirstChild;
                   child != null; child = child.NextSibling)
                {
                    AddWithChildren(child, intLevel + 1);
                }
            }
        }
    }

    protected void btnUpdate_Click(object sender, EventArgs e)
    {
        try
        {
            errLabel.Text = "";

            // A remark over 100 characters sets errLabel. The non-empty errLabel then stops the
            // write here and stops the window from closing in the finally block.
            if (txtRemarks.Text.Length > 100)
            {
                errLabel.ForeColor = System.Drawing.Color.Red;
                errLabel.Text = "Remarks not more than 100 characters.";
            }


            if (errLabel.Text == "")
            {
                query = "";
                string[] queryValues;
                // With an id, only Remarks is updated. Without one, a row is inserted from the
                // date label and the remark, in the table's column order.
                if (!string.IsNullOrEmpty(Request.QueryString["id"]))
                {
                    HolidayID = Request.QueryString["id"];
                    query = "update HolidayMaster set Remarks = ? WHERE ID = ?";
                    queryValues = new string[] { txtRemarks.Text, HolidayID };
                }
                else
                {
                    query = "Insert into HolidayMaster values(?, ?)";
                    queryValues = new string[] { lblFromDt.Text, txtRemarks.Text };
                }

                if (query != "")
                {
                    OdbcConnection OdbcConn;
                    OdbcConn = new OdbcConnection();
                    OdbcConn.ConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];
                    OdbcConn.Open();

                    OdbcCommand myCommand = new OdbcCommand(query, OdbcConn);
                    // Values are bound in array order to the positional "?" placeholders. The
                    // repeated "@p" name has no effect.
                    foreach (string value in queryValues)
                        myCommand.Parameters.AddWithValue("@p", value);
                    myCommand.ExecuteNonQuery();
                    myCommand.Dispose();
                    OdbcConn.Close();
                }
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("HolidayDetails.aspx.cs :btnUpdate_Click", ex.Message);
            if (errLabel.Text == "")
            {
                errLabel.Text = "Error while creating Holiday Master,Error : " + ex.Message;
            }
        }
        finally
        {
            // An empty errLabel is the success signal. It refreshes the opener's list by clicking
            // its btnSelectedRecord button and then closes this pop-up. If errLabel holds a
            // message, the window stays open so the message can be read.
            if (errLabel.Text == "")
            {
                Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('btnSelectedRecord').click(); }</script>");
                Response.Write("<script language='javascript' type='text/javascript'> { self.window.close(); }</script>");
            }
        }
    }
    protected void btnCancel_Click(object sender, EventArgs e)
    {
        Response.Write("<script language='javascript'> {self.window.close();} </script>");
    }
    /// <summary>
    /// Deletes the row named by the query-string id, and binds an empty string if there is none.
    /// The button is hidden in add mode.
    /// </summary>
    protected void btnDelete_Click(object sender, EventArgs e)
    {
        try
        {
            HolidayID = Request.QueryString["id"];
            query = "Delete HolidayMaster where id = ?";

            if (query != "")
            {
                OdbcConnection OdbcConn;
                OdbcConn = new OdbcConnection();
                OdbcConn.ConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];
                OdbcConn.Open();

                OdbcCommand myCommand = new OdbcCommand(query, OdbcConn);
                myCommand.Parameters.AddWithValue("@Id", HolidayID ?? "");
                myCommand.ExecuteNonQuery();
                myCommand.Dispose();
                OdbcConn.Close();
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("HolidayDetails.aspx.cs :btnDelete_Click", ex.Message);
            errLabel.Text = "Error while Deleting Holiday Master,Error : " + ex.Message;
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
}
