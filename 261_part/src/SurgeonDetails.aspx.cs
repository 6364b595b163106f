/*
 * Backs a pop-up form that adds, edits or deletes one SURGEONMASTER row, chosen by the "id" query
 * string value. Page_Load fills the text boxes and the area name from the record on first load. It
 * then walks the user's role-access XML with AddWithChildren into lbNodes, and the texts found
 * there enable the buttons. btnUpdate_Click rejects a duplicate ERPCode and otherwise builds an
 * UPDATE or INSERT, with quotes doubled by EscapeSqlLiteral. btnDelete_Click deletes only when
 * SALESADDITIONALDETAILS, read over a separate SQL Server connection, holds no row for the
 * surgeon, and each successful save or delete writes script that refreshes the opener window and
 * closes the pop-up.
 */
using System;
using System.Data;
using System.Configuration;
using System.Data.Odbc;
using System.Data.SqlClient;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Xml;

public partial class SurgeonDetails : System.Web.UI.Page
{
    GenClass dmGen = new GenClass();
    DistributorClass dmDistributor = new DistributorClass();
    /// <summary>
    /// Shared command used by Page_Load for the record query; it is replaced by a new command for
    /// the area-name lookup further down.
    /// </summary>
    OdbcCommand cm = new OdbcCommand();
    Export exp = new Export();
    AreaTree areaObj = new AreaTree();

    string valuesBeforeOperation = "";
    string valuesAfterOperation = "";

    bool loginStatus;
    string strConn;
    string strSqlConn;
    string strCon;
    bool IsActive;
    bool UPC;
    bool UFV;
    string strLoginId;
    string strAreaId;
    string strSql;
    string strStockNorm;
    /// <summary>
    /// Opened and closed within Page_Load; btnUpdate_Click only checks its state and closes it if
    /// it is still open.
    /// </summary>
    OdbcConnection con;
    bool IsUnitFrmVol;
    static string uid = "";


    private void Page_Load(object sender, EventArgs e)
    {
        // Page_Load runs before postback click handlers in the page lifecycle, so these connection
        // strings are already set when btnUpdate_Click and btnDelete_Click use them.
        strConn = System.Configuration.ConfigurationSettings.AppSettings["connectionstring"];
        strSqlConn = System.Configuration.ConfigurationSettings.AppSettings["SqlConnectionString"];
        strLoginId = (string)Session["LoginId"];

        con = new OdbcConnection(strConn);
        try
        {
            {
                con.Open();
                OdbcCommand selCommand = new OdbcCommand("select AreaId from UserMaster where id=?", con);
                // A missing LoginId session value is sent as an empty string rather than null.
                selCommand.Parameters.AddWithValue("@id", strLoginId ?? "");
                strAreaId = (string)selCommand.ExecuteScalar();

                // The browser shows the field as read-only, but it stays a server TextBox whose
                // posted value is still read.
                txtAreaName.Attributes.Add("readonly", "readonly");

                // The record loads only on the first request, so values the user edits are not
                // overwritten on postback.
                if (!(Page.IsPostBack))
                {
                    txtName.Focus();

                    lblArea.Text = dmGen.getLabelName("AREA");
                    Session["ErrorLocation"] = "Error in SurgeonDetails.aspx.cs :Page_Load()";
                    Session["ErrorPosition"] = "Before fillCombo()";
                    try
                    {
                        // An absent id key gives null, which is not equal to "", so this branch
                        // also runs then and queries with "". Add mode is reached only when id is
                        // present but empty, as in "?id=".
                        if (Request.QueryString["id"] != "")
                        {
                            cm.Connection = con;


                            Session["ErrorPosition"] = "Before SELECT Query";
                            if (Request.QueryString["id"] != "")
                            {
                                Session["DistributorId"] = Request.QueryString["id"];
                            }
                            cm.CommandText = ("SELECT SurgeonName, ERPCode, ContactNo, EmailId, AreaId from SURGEONMASTER where Id = ?");
                            cm.Parameters.AddWithValue("@Id", Request.QueryString["id"] ?? "");
                            OdbcDataReader dr = cm.ExecuteReader();
                            if (dr.Read())
                            {
                                try
                                {
                                    if (dr["SurgeonName"] != DBNull.Value)
                                    {
                                        txtName.Text = dr["SurgeonName"].ToString();
                                    }
                                    if (dr["ERPCode"] != DBNull.Value)
                                    {
                                        txtERPCode.Text = dr["ERPCode"].ToString();                                        
                                    }
                                    if (dr["ContactNo"] != DBNull.Value)
                                    {
                                        txtContactNo.Text = dr["ContactNo"].ToString();
                                    }
                                    if (dr["EmailId"] != DBNull.Value)
                                    {
                                        txtEmailId.Text = dr["EmailId"].ToString();
                                    }
                                    if (dr["AreaId"] != DBNull.Value)
                                    {
                                        txtAreaID.Text = dr["AreaId"].ToString();
                                        // The reader is closed before the second command runs on
                                        // the same connection, because an open DataReader blocks
                                        // other commands on that connection.
                                        dr.Close();
                                        cm = new OdbcCommand("SELECT NAME FROM SUBGROUPMASTER WHERE ID=?", con);
                                        cm.Parameters.AddWithValue("@ID", txtAreaID.Text);
                                        Object strN = cm.ExecuteScalar();
                                        if (strN != null && strN!= DBNull.Value)
                                        {
                                            txtAreaName.Text = strN.ToString();
                                        }
                                    }
                                    // Snapshot of the loaded values kept in session;
                                    // btnCancel_Click removes it again.
                                    valuesBeforeOperation = "Before Changes In DistributorDetails Record with Name=" + txtName.Text + ",ContactNo=" + txtContactNo.Text + ",ERPCode=" + txtERPCode.Text;

                                    Session["valuesBeforeOperation"] = valuesBeforeOperation;

                                }
                                catch (Exception ex)
                                {
                                    exp.WriteToLog("SurgeonDetails.aspx.cs :Page_Load()", ex.ToString());
                                }
                            }
                            // Shows the loaded name, or nothing after the colon when no row
                            // matched the id.
                            lblMode.Text = "Update : " + txtName.Text;
                        }
                        else
                        {
                            btnDelete.Visible = false;
                            btnUpdate.Text = "Add";
                            lblMode.Text = "Add: New ";
                        }
                    }
                    catch (OdbcException ex)
                    {
                        exp.WriteToLog("SurgeonDetails.aspx.cs :Page_Load()", ex.ToString());
                    }
                }
                // Runs on every request, postbacks included, saving the current area id box for
                // the add case.
                if (Request.QueryString["id"] == "")
                {
                    Session["AreaViewId"] = txtAreaID.Text;
                }

                // Reads the per-user file named by login id plus "RoleAccess.XML" under treeimgs;
                // if it cannot be read, the outer catch logs the error and no button is enabled
                // below.
                XmlTextReader reader = new XmlTextReader(HttpContext.Current.Server.MapPath(@"treeimgs\" + strLoginId + "RoleAccess.XML"));
                reader.WhitespaceHandling = WhitespaceHandling.None;
                // With no resolver, external DTDs and entities referenced by the file are not
                // fetched.
                reader.XmlResolver = null;
                XmlDocument doc = new XmlDocument();
                doc.Load(reader);
                reader.Close();
                XmlNode nod = doc.DocumentElement;
                AddWithChildren(nod, 1);

                // Buttons are only ever enabled here, never disabled, so their starting state
                // comes from the markup. The switch is an exact, case-sensitive match on each node
                // text.
                foreach (ListItem item in lbNodes.Items)
                {
                    switch (item.ToString())
                    {
                        case "Surgeon - AddArea":
                            btnAddArea.Enabled = true;
                            break;

                        case "Surgeon - Edit":
                            // Edit permission counts only for an existing record and Add
                            // permission only for a new one, so a user holding just one of them
                            // gets the Update button in that mode alone.
                            if (Request.QueryString["id"] != "")
                            {
                                btnUpdate.Enabled = true;
                            }
                            break;

                        case "Surgeon - Add":
                            if (Request.QueryString["id"] == "")
                            {
                                btnUpdate.Enabled = true;
                            }
                            break;

                        case "Surgeon - Delete":
                            btnDelete.Enabled = true;
                            break;
                    }

                }
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SurgeonDetails.aspx.cs :Page_Load()", ex.ToString());
        }
        finally
        {
            // The connection is closed on every path, and the response is marked already expired
            // and no-cache so the pop-up is rebuilt from the server each time it opens.
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }

            Response.Buffer = true;
            Response.ExpiresAbsolute = DateTime.Now.AddDays(-1d);
            Response.Expires = 0;
            Response.CacheControl = "no-cache";
        }
    }
    /// <summary>
    /// Depth-first walk that adds every non-null node Value, such as text content, to lbNodes.
    /// Elements have a null Value and attributes are not children, so for
    /// &lt;Root&gt;&lt;Item&gt;Surgeon - Edit&lt;/Item&gt;&lt;/Root&gt; only "Surgeon - Edit" is
    /// added.
    /// </summary>
    private void AddWithChildren(XmlNode xnod, int intLevel)
    {
        string text = xnod.Value;
        if (!(text == null))
        {
            lbNodes.Items.Add(text);
        }

        if (xnod.NodeType == XmlNodeType.Element)
        {
            if (xnod.HasChildNodes)
            {
                // Do the children
                for (XmlNode kid = xnod.FirstChild; kid != null; kid = kid.NextSibling)
                {
                    AddWithChildren(kid, intLevel + 1);
                }
            }
        }
    }
    protected override void OnInit(EventArgs e)
    {
        // CODEGEN: This call is required by the ASP.NET Web Form Designer.
        InitializeComponent();
        // InitializeComponent runs first so the Load handler is attached before Load fires.
        base.OnInit(e);
    }

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        this.btnAddArea.Click += new System.EventHandler(this.btnAddArea_Click);
        this.btnUpdate.Click += new System.EventHandler(this.btnUpdate_Click);
        this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
        this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
        this.Load += new System.EventHandler(this.Page_Load);

    }
    private void btnUpdate_Click(object sender, System.EventArgs e)
    {
        string strId = "0";
        string strSql = "";
        try
        {
            lblErrorMsg.Text = "";
            errLabel.Text = "";

            char flag = '0';
            // QueryString lookups ignore case, so "Id" reads the same value as "id" in Page_Load.
            if (Request.QueryString["Id"] != "")
            {

                flag = '1';
                strId = Request.QueryString["Id"];

            }

            if (flag == '0')
            {
                strSql = "SELECT ID FROM SURGEONMASTER WHERE ERPCODE='" + EscapeSqlLiteral(txtERPCode.Text.Trim()) + "'";
            }
            else
            {
                // The record's own id is excluded, so saving record 5 with its unchanged ERPCode
                // "A1" does not count as a duplicate.
                strSql = "SELECT ID FROM SURGEONMASTER WHERE ERPCODE='" + EscapeSqlLiteral(txtERPCode.Text.Trim()) + "' and id <> '" + EscapeSqlLiteral(strId) + "'";

            }
            OdbcDataReader dr = dmGen.SearchRecord(strConn, strSql);
            bool exists = dr.HasRows;
            dr.Close();

            if (exists)
            {
                errLabel.Text = "ERPCode Already Exist";
            }
            else
            {
                // With the key absent, strId is null and the check above becomes "id <> ''". The
                // null then fails this test, so the request inserts a new row; "0" and "" also
                // insert.
                if ((strId != null) && (strId != "") && (strId != "0"))
                {
                    strSql = "update dbo.SURGEONMASTER set SurgeonName = '" + EscapeSqlLiteral(txtName.Text) + "', ERPCode='" + EscapeSqlLiteral(txtERPCode.Text) + "', " +
                        "ContactNo = '" + EscapeSqlLiteral(txtContactNo.Text) + "', EMailId='" + EscapeSqlLiteral(txtEmailId.Text) + "', AreaId='" + EscapeSqlLiteral(txtAreaID.Text) + "' where Id ='" + EscapeSqlLiteral(strId) + "'";
                }
                else
                {
                    // Positional VALUES with no column list, so these five values must match the
                    // table's column order.
                    strSql = "Insert Into SURGEONMASTER Values('" + EscapeSqlLiteral(txtName.Text) + "','" + EscapeSqlLiteral(txtERPCode.Text) + "','" + EscapeSqlLiteral(txtContactNo.Text) + "','" + EscapeSqlLiteral(txtEmailId.Text) + "'," +
                        "'" + EscapeSqlLiteral(txtAreaID.Text) + "')";
                }
            }
            // When the ERPCode already exists, strSql still holds the SELECT built above, so this
            // call reruns that check instead of writing, and errLabel keeps the window open.
            dmGen.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strSql);

        }
        catch (Exception err)
        {
            // The message is shown and, since errLabel is no longer empty, the window stays open.
            errLabel.Text = err.Message;
        }
        finally
        {
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
            if (errLabel.Text == "")
            {
                // Clicks btnSelectedRecord in the opener so its list reloads, then the next block
                // closes this pop-up.
                Response.Write("<script language='javascript' type='text/javascript'> { window.opener.document.getElementById('btnSelectedRecord').click(); }</script>");

                Response.Write("<script language='javascript' type='text/javascript'> { self.window.close(); }</script>");
            }
        }
    }

    /// <summary>
    /// Closes the pop-up without saving and drops the before-change snapshot stored by Page_Load.
    /// </summary>
    private void btnCancel_Click(object sender, EventArgs e)
    {
        Response.Write("<script language='javascript'> {self.close();} </script>");
        Session.Remove("valuesBeforeOperation");
    }
    /// <summary>
    /// The delete runs inside an ODBC transaction, while the usage check goes through
    /// SqlConnectionString on a separate SqlConnection.
    /// </summary>
    private void btnDelete_Click(object sender, System.EventArgs e)
    {
        Session["ErrorLocation"] = "Error in DistributorDetails.aspx.cs :fillCombo()";
        Session["ErrorPosition"] = "Before OdbcConnection()";

        OdbcConnection con1 = new OdbcConnection();
        SqlConnection sqlCon = new SqlConnection(strSqlConn);
        try
        {
            OdbcCommand cm = new OdbcCommand();
            OdbcTransaction tr = null;

            errLabel.Text = "";
            con1.ConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            con1.Open();
            tr = con1.BeginTransaction();
            cm.Connection = con1;
            cm.Transaction = tr;

            {
                sqlCon.Open();
                String strSql;
                SqlCommand cmdCheck = new SqlCommand("select count(*) from SALESADDITIONALDETAILS where SurgeonId= @SurgeonId", sqlCon);
                cmdCheck.Parameters.AddWithValue("@SurgeonId", Request.QueryString["Id"] ?? "");
                SqlDataReader dr = cmdCheck.ExecuteReader();
                int totalRows = 0;
                // count(*) yields a single row, so the loop leaves totalRows at that count.
                while (dr.Read())
                {
                    totalRows = int.Parse(dr[0].ToString());
                }

                sqlCon.Close();
                // Any referencing sales row blocks the delete; the transaction is then never
                // committed, and the connection is closed in finally.
                if (totalRows >= 1)
                {
                    errLabel.Text = "Surgeon Already Exist in Other Tables.";
                }
                else
                {
                    strSql = "DELETE FROM SURGEONMASTER WHERE ID= ?";
                    cm.CommandText = strSql;
                    cm.Parameters.AddWithValue("@ID", Request.QueryString["Id"] ?? "");
                    cm.ExecuteNonQuery();
                    tr.Commit();
                }
                if (errLabel.Text == "")
                {
                    Response.Write("<script language='javascript'> {window.opener.document.getElementById('btnSelectedRecord').click();self.window.close();} </script>");
                }
            }
        }
        catch (OdbcException ex)
        {
            // Only ODBC errors are caught and logged here.
            exp.WriteToLog("SurgeonDetails.aspx.cs :fillCombo()", ex.ToString());
        }
        finally
        {
            if (con1.State == ConnectionState.Open)
            {
                con1.Close();
            }
        }
    }

    /// <summary>
    /// Opens a 400 by 200 window at the given URL; contents must not contain a single quote, since
    /// it is placed inside a quoted script string.
    /// </summary>
    private void GetScript(string contents)
    {
        string contents1;
        contents1 = "<Script language=javascript>mywin=window.open('','_blank'," +
        "'status=no,location=center,scrollbars=1,width=400,height=200,left=280,top=220');mywin.location." +
        "href='" + contents + "';mywin.focus();</script>";
        Response.Write(contents1);
    }

    /// <summary>
    /// Doubles each single quote so a value stays inside its SQL literal, for example O'Neil
    /// becomes O''Neil. A null value stays null and adds nothing when concatenated, giving ''.
    /// </summary>
    private static string EscapeSqlLiteral(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }

    private void btnAddArea_Click(object sender, EventArgs e)
    {
        // Opens the area page for the AREA group with an empty ID.
        string strrr = "AddNewArea.aspx?Group=AREA&ID=";
        GetScript(strrr);
    }
    protected void btnAddArea_Click1(object sender, EventArgs e)
    {
    }
}
