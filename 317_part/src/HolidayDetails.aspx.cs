/*
 * Runs a popup form that adds, edits or deletes one row of HolidayMaster. A non-empty id in the
 * query string selects edit mode: the row's date and remarks are loaded and the date cannot be
 * changed. Without an id the page shows today's date and an Add button. The user's role XML
 * enables the Update and Delete buttons. After a successful save or delete, the page clicks
 * btnSelectedRecord in its opener window so the list refreshes, then closes itself; any error
 * leaves the popup open with the message in errLabel.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Xml;
using System.Data.Odbc;
using System.Configuration;
using System.Data.SqlClient;
using System.Data.Sql;
public partial class HolidayDetails : System.Web.UI.Page
{
    GenClass objGen = new GenClass();
    Report rpt = new Report();
    Export exp = new Export();

    string HolidayID = "";
    string query = "";
    string strConn = "";
    string strSqlConn = "";

    string strLoginId = "";
    OdbcCommand cm = new OdbcCommand();

    bool isLevel;
    DateTime datetime;

    OdbcConnection con;

    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            strConn = ConfigurationSettings.AppSettings["connectionstring"];
            strSqlConn = ConfigurationSettings.AppSettings["SqlConnectionString"];
            strLoginId = (string)(Session["LoginId"]);
            con = new OdbcConnection(strConn);
            errLabel.Text = "";
            if (!this.Page.IsPostBack)
            {
                txtRemarks.Focus();
                datetime = System.DateTime.Today;

                // The default date is built as day, month word from getMonthInWords, then year,
                // joined with hyphens; in edit mode the stored date replaces it.
                lblFromDt.Text = datetime.Day + "-" + rpt.getMonthInWords(datetime.Month) + "-" + datetime.Year;

                ViewState["isLevel"] = null;

                
                XmlTextReader RoleReader;
                RoleReader = new XmlTextReader(System.Web.HttpContext.Current.Server.MapPath("treeimgs\\" + (string)(Session["LoginId"]) + "RoleAccess.XML"));
                RoleReader.WhitespaceHandling = WhitespaceHandling.None;
                XmlDocument RoleaccessXMLDoc = new XmlDocument();
                RoleaccessXMLDoc.Load(RoleReader);
                RoleReader.Close();

                XmlNode RoleNode = RoleaccessXMLDoc.DocumentElement;

                AddWithChildren(RoleNode, 1);

                // Both the Add and Update role strings enable the same button, since btnUpdate
                // serves as Add or Update depending on the mode.
                foreach (ListItem objItem in lbNodes.Items)
                {
                    switch (objItem.ToString())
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


                if (Request.QueryString["id"] != "")
                {
                    lblFromDt.Enabled = false;
                    
                    this.HolidayID = Request.QueryString["id"];
                    con.Open();
                    cm.Connection = con;
                    Session["ErrorPosition"] = "Before SELECT Query";
                    cm.CommandText = "select Date, Remarks from HolidayMaster where Id = ?";
                    // ODBC binds ? markers by position, so the parameter name is only a label.
                    cm.Parameters.AddWithValue("Id", Request.QueryString["id"] ?? "");
                    OdbcDataReader dr = cm.ExecuteReader();
                    if (dr.Read())
                    {
                        // Errors while reading either column are swallowed, leaving the default
                        // date or an empty remarks box.
                        try
                        {
                            if (dr["Date"] != System.DBNull.Value)
                            {
                                lblFromDt.Text = dr["Date"].ToString();
                            }

                            if (dr["Remarks"] != System.DBNull.Value)
                            {
                                txtRemarks.Text = dr["Remarks"].ToString();
                            }
                        }
                        catch (Exception ex)
                        {
                        }
                    }
                    dr.Close();
                    con.Close();
                }//if 
                else
                {
                    btnUpdate.Text = "Add";
                    btnDelete.Visible = false;
                }
                ViewState["isLevel"] = isLevel;
            }//if
        }
        catch (Exception ex)
        {
            exp.WriteToLog("HolidayDetails.aspx.cs :Page_Load", ex.Message);
            errLabel.Text = "Error while loading Holiday Master,Error : " + ex.Message;
        }
    }

    /// <summary>
    /// Flattens the role XML into lbNodes the same way ClaimType does. Non-null node values are
    /// collected, and recursion goes only through element nodes.
    /// </summary>
    private void AddWithChildren(XmlNode xnod, int intLevel)
    {
        string blanks = new string(' ', 2 * intLevel);

        string strNodeValue = xnod.Value;
        if (strNodeValue != null)
        {
            lbNodes.Items.Add(strNodeValue);
        }

        if (xnod.NodeType == XmlNodeType.Element)
        {
            XmlNamedNodeMap attribColl = xnod.Attributes;

            foreach (XmlAttribute att in attribColl) { }

            if (xnod.HasChildNodes)
            {
                XmlNode currNode;
                for (currNode = xnod.FirstChild; currNode != null; currNode = currNode.NextSibling)
                {
                    AddWithChildren(currNode, intLevel + 1);
                }
            }
        }// if Element
    }

    protected void btnUpdate_Click(object sender, EventArgs e)
    {
        try
        {
            errLabel.Text = "";
            // Remarks over 100 characters set the error text. That text is what stops the save
            // below and keeps the popup open.
            if (txtRemarks.Text.Length > 100)
            {
                errLabel.ForeColor = System.Drawing.Color.Red;
                errLabel.Text = "Remarks not more than 100 characters.";
            }
                      
            if (errLabel.Text == "")
            {
                List<string> queryValues = new List<string>();

                query = "";
                if (Request.QueryString["id"] != "")
                {
                   
                    this.HolidayID = Request.QueryString["id"];
                    // Edit mode changes only Remarks, so the date shown for an existing holiday is
                    // never written back.
                    query = "update HolidayMaster set Remarks = ? WHERE ID = ?";
                    queryValues.Add(txtRemarks.Text);
                    queryValues.Add(HolidayID ?? "");
                   
                }
                else
                {
                    // The insert gives no column list, so the two values must match the column
                    // order of HolidayMaster: date text, then remarks.
                    query = "Insert into HolidayMaster values(?,?)";
                    queryValues.Add(lblFromDt.Text);
                    queryValues.Add(txtRemarks.Text);
                  
                }

                
                if (query != "")
                {
                    OdbcConnection con = new OdbcConnection();
             
                    con.ConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];
                    con.Open();
                   
                    OdbcCommand ObjCmd = new OdbcCommand(query,con);
                    foreach (string queryValue in queryValues)
                    {
                        // The names p0, p1 are only labels; the order values were added to
                        // queryValues decides which ? each one fills.
                        ObjCmd.Parameters.AddWithValue("p" + ObjCmd.Parameters.Count, queryValue);
                    }
                    ObjCmd.ExecuteNonQuery();
                    ObjCmd.Dispose();
                    con.Close();
                }

                
            }
        }//try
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
            // This runs after success and after failure. The opener refresh and close only happen
            // while errLabel is still empty, so a validation or database error keeps the popup
            // open with its message.
            if (errLabel.Text == "")
            {

                // Clicking the opener's btnSelectedRecord is the refresh hook; on ClaimType that
                // button re-runs the search and keeps a valid page. The opener must have a control
                // with that id.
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
    /// Deletes the row whose id is in the query string, then uses the same finally logic as
    /// btnUpdate_Click to refresh the opener and close.
    /// </summary>
    protected void btnDelete_Click(object sender, System.EventArgs e)
    {
        try
        {
            this.HolidayID = Request.QueryString["id"];
            query = "Delete HolidayMaster where id = ?";
           
            if (query != "")
            {
                OdbcConnection con = new OdbcConnection();

                con.ConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];
                con.Open();

                OdbcCommand ObjCmd = new OdbcCommand(query, con);
                ObjCmd.Parameters.AddWithValue("id", HolidayID ?? "");
                ObjCmd.ExecuteNonQuery();
                ObjCmd.Dispose();
                con.Close();
            }
            
        }//try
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
