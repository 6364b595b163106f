/*
 * Shows one surgeon record from SURGEONMASTER in a popup page and lets the user add, edit or
 * delete it. Page_Load reads the user's area from UserMaster. On the first request it fills the
 * form from the record named by the "id" query string value, or switches to add mode when that
 * value is empty. It then enables buttons from the entries of the user's role access XML file,
 * which AddWithChildren flattens into lbNodes. btnUpdate_Click and btnDelete_Click change the
 * table and, on success, write script that clicks btnSelectedRecord on the opener window and
 * closes the popup.
 */
using System;
using System.Xml;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Data.Odbc;
using System.Data.OleDb;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Configuration;

public class SurgeonDetails: System.Web.UI.Page, IRequiresSessionState
{
    /// <summary>
    /// Helper used for label text, record searches and non-query SQL.
    /// </summary>
    private GenClass dmGen = new GenClass();
    private DistributorClass dmDistributor = new DistributorClass();
    /// <summary>
    /// Shared command that Page_Load points at con and later replaces with a new command for the
    /// area name lookup.
    /// </summary>
    private OdbcCommand cm = new OdbcCommand();
    private Export exp = new Export();
    private AreaTree areaObj = new AreaTree();
    /// <summary>
    /// Snapshot text built from the loaded record and also copied into Session so later requests
    /// can read it.
    /// </summary>
    private string valuesBeforeOperation = "";
    private string valuesAfterOperation = "";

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
    /// Opened and closed inside Page_Load; btnUpdate_Click only closes it if it is still open, and
    /// btnDelete_Click uses its own local connection.
    /// </summary>
    OdbcConnection con;
    bool IsUnitFrmVol;

    protected Label lblMode;
    protected Label lblName;
    protected TextBox txtName;
    protected RequiredFieldValidator rfvName;
    protected Label lblERPCode;
    protected TextBox txtERPCode;
    protected RequiredFieldValidator Requiredfieldvalidator2;
    protected Label lblPhone;
    protected TextBox txtContactNo;
    protected CompareValidator Comparevalidator3;
    protected Label lblArea;
    protected TextBox txtAreaName;
    protected Button btnGetTree;
    protected Button btnAddArea;
    protected DropDownList ddlArea;
    protected RequiredFieldValidator RequiredFieldValidator1;
    protected Label Label1;
    protected TextBox txtEmailId;
    protected RegularExpressionValidator RegularExpressionValidator1;
    protected Label errLabel;
    protected Label lblErrorMsg;
    protected Button btnUpdate;
    protected Button btnDelete;
    protected Button btnCancel;
    protected ListBox lbNodes;
    protected TextBox txtAreaID;
    protected ValidationSummary ValidationSummary1;
    protected HtmlForm Form1;

    /// <summary>
    /// Loads the page. Reads the user's area, and on the first request fills the text boxes from the
    /// surgeon record given by the "id" query string value (or switches to add mode when it is empty).
    /// Then enables the buttons the user's role access file allows.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void Page_Load(object sender, System.EventArgs e)
    {
        strConn = ConfigurationSettings.AppSettings["connectionstring"];
        strSqlConn = ConfigurationSettings.AppSettings["SqlConnectionString"];

        // A missing session login id is sent as an empty string to the area query below.
        strLoginId = (string)Session["LoginId"];

        con = new OdbcConnection(strConn);

        try
        {
            con.Open();

            string strArea = "select AreaId from UserMaster where id=?";
            OdbcCommand cmdArea = new OdbcCommand(strArea, con);
            cmdArea.Parameters.AddWithValue("@id", strLoginId ?? "");
            // ExecuteScalar returns null when no UserMaster row matches, leaving strAreaId null.
            strAreaId = (string)cmdArea.ExecuteScalar();

            // The area name is display only; it is filled from the AreaId lookup, while txtAreaID
            // holds the value that is saved.
            txtAreaName.Attributes.Add("readonly", "readonly");

            // The form is filled only on the first request, so values the user types survive
            // postbacks instead of being reloaded from the database.
            if (!Page.IsPostBack == true)
            {
                txtName.Focus();
                lblArea.Text = dmGen.getLabelName("AREA");
                Session["ErrorLocation"] = "Error in SurgeonDetails.aspx.cs :Page_Load()";
                Session["ErrorPosition"] = "Before fillCombo()";
                try
                {
                    // Only an empty "id" selects add mode; an absent key gives null, which is not
                    // equal to "", so it takes this edit branch.
                    if (Request.QueryString["id"] != "")
                    {

                        cm.Connection = con;

                        Session["ErrorPosition"] = "Before SELECT Query";
                        if (Request.QueryString["id"] != "")
                        {
                            Session["DistributorId"] = Request.QueryString["id"];
                        }

                        cm.CommandText = "SELECT SurgeonName, ERPCode, ContactNo, EmailId, AreaId from SURGEONMASTER where Id = ?";
                        // ODBC binds parameters by position against the ? markers, so the name
                        // given here does not matter but the order does.
                        cm.Parameters.AddWithValue("@Id", Request.QueryString["id"] ?? "");


                        OdbcDataReader dr = cm.ExecuteReader();
                        if (dr.Read())
                        {
                            try
                            {
                                if (dr["SurgeonName"] != System.DBNull.Value)
                                {
                                    txtName.Text = dr["SurgeonName"].ToString();
                                }
                                if (dr["ERPCode"] != System.DBNull.Value)
                                {
                                    txtERPCode.Text = dr["ERPCode"].ToString();
                                }
                                if (dr["ContactNo"] != System.DBNull.Value)
                                {
                                    txtContactNo.Text = dr["ContactNo"].ToString();
                                }
                                if (dr["EmailId"] != System.DBNull.Value)
                                {
                                    txtEmailId.Text = dr["EmailId"].ToString();
                                }
                                if (dr["AreaId"] != System.DBNull.Value)
                                {
                                    txtAreaID.Text = dr["AreaId"].ToString();
                                    // The reader is closed before the next command runs because an
                                    // open data reader keeps the connection busy.
                                    dr.Close();
                                    cm = new OdbcCommand("SELECT NAME FROM SUBGROUPMASTER WHERE ID=?", con);
                                    cm.Parameters.AddWithValue("@ID", txtAreaID.Text);
                                    object a = cm.ExecuteScalar();
                                    if (a != null && a != System.DBNull.Value)
                                    {
                                        txtAreaName.Text = a.ToString();
                                    }

                                }
                                // Records name, contact number and ERP code before any edit;
                                // btnCancel_Click removes this session value.
                                valuesBeforeOperation = "Before Changes In DistributorDetails Record with Name=" + txtName.Text +
                                              ",ContactNo=" + txtContactNo.Text +
                                              ",ERPCode=" + txtERPCode.Text;
                                Session["valuesBeforeOperation"] = valuesBeforeOperation;
                            }
                            catch (Exception)
                            {
                            }
                        }

                        // Shows update mode even when no row was read, in which case the name part
                        // is empty.
                        lblMode.Text = "Update : " + txtName.Text;
                    }
                    else
                    {
                        btnDelete.Visible = false;
                        btnUpdate.Text = "Add";
                        lblMode.Text = "Add: New ";
                    }
                }
                catch (OdbcException sqlExp)
                {
                    exp.WriteToLog("SurgeonDetails.aspx.cs :Page_Load()", sqlExp.ToString());
                }
            }
            // Runs on every request, postbacks included, so the session value follows the current
            // hidden area id while adding.
            if (Request.QueryString["id"] == "") // Completely written for AddNewArea.aspx.cs 
            {
                Session["AreaViewId"] = txtAreaID.Text;
            }
            // Each login has its own role access file under treeimgs; a missing or unreadable file
            // throws and is caught at the outer handler, leaving the buttons in their page default
            // state.
            XmlTextReader xmlreader = new XmlTextReader(HttpContext.Current.Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML"));
            xmlreader.WhitespaceHandling = WhitespaceHandling.None;
            // With no resolver, external entities or DTDs referenced by the file are not fetched.
            xmlreader.XmlResolver = null;
            XmlDocument xmldoc = new XmlDocument();
            xmldoc.Load(xmlreader);
            xmlreader.Close();

            XmlNode root = xmldoc.DocumentElement;

            AddWithChildren(root, 1);
            foreach (ListItem lstNodes in lbNodes.Items)
            {
                switch (lstNodes.ToString())
                {
                    case "Surgeon - AddArea":
                        btnAddArea.Enabled = true;
                        break;
                    // Edit and Add rights both enable btnUpdate, but each only in its own mode, so
                    // one button serves as Update or Add.
                    case "Surgeon - Edit":
                        if (Request.QueryString["id"] != "")
                            btnUpdate.Enabled = true;
                        break;
                    case "Surgeon - Add":
                        if (Request.QueryString["id"] == "")
                            btnUpdate.Enabled = true;
                        break;
                    case "Surgeon - Delete":
                        btnDelete.Enabled = true;
                        break;
                }
            }
        }
        catch (Exception Exp)
        {
            exp.WriteToLog("SurgeonDetails.aspx.cs :Page_Load()", Exp.ToString());
        }
        finally
        {
            // The finally block closes the connection on both success and failure.
            if (con.State == System.Data.ConnectionState.Open)
            {
                con.Close();
            }
            Response.Buffer = true;
            // An expiry in the past together with no-cache makes the browser fetch the page again
            // instead of showing a stale copy.
            Response.ExpiresAbsolute = System.DateTime.Now.AddDays(-1d);
            Response.Expires = 0;
            Response.CacheControl = "no-cache";
        }
    }
    /// <summary>
    /// Recursive function to add menus to ListBox
    /// </summary>
    /// <param name="xnod">node of the role access XML file</param>
    /// <param name="intLevel">Level of the node, increased for its children</param>

    private void AddWithChildren(XmlNode xnod, int intLevel)
    {
        string strA;

        // XmlNode.Value is null for elements and non-null for text, CDATA and comment nodes, so
        // only their text reaches the list; for example <Menu>Surgeon - Edit</Menu> adds "Surgeon
        // - Edit".
        if ((strA = xnod.Value) != null)
        {
            lbNodes.Items.Add(strA);
        }

        // Only element nodes are descended into, and attributes are not child nodes, so attribute
        // values are never listed; intLevel is passed down but not otherwise read.
        if (xnod.NodeType == XmlNodeType.Element)
        {
            if (xnod.HasChildNodes)
            {
                for (XmlNode xnod1 = xnod.FirstChild; xnod1 != null; xnod1 = xnod1.NextSibling)
                {
                    AddWithChildren(xnod1, intLevel + 1);
                }
            }
        }
    }

    #region Web Form Designer generated code
    override protected void OnInit(EventArgs e)
    {
        //
        // CODEGEN: This call is required by the ASP.NET Web Form Designer.
        //
        InitializeComponent();
        // Handlers are wired in InitializeComponent before the base class raises Init, so Load and
        // the click events reach these methods.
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
    #endregion

    /// <summary>
    /// Doubles single quotes so that a value can be placed inside a quoted SQL literal.
    /// </summary>
    private static string EscapeSql(string value)
    {
        // A null input stays null; for example "O'Brien" becomes "O''Brien".
        return value == null ? null : value.Replace("'", "''");
    }

    /// <summary>
    /// code to update the database/update/add a new row if clicked...operation are performed to check if information
    /// given already exist in the database...query executed are for inserting or updating function
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void btnUpdate_Click(object sender, System.EventArgs e)
    {
        string strId="0";
        string strSql = "";
        

        try
        {
            lblErrorMsg.Text = "";
            errLabel.Text = "";
            char IsModify = '0';

            // ASP.NET query string keys are case-insensitive, so "Id" here reads the same value as
            // "id" in Page_Load.
            if (Request.QueryString["Id"] != "")
            {
                IsModify = '1';
                strId = Request.QueryString["Id"];
            }

            // When adding, any existing row with this ERP code blocks the save; when editing, only
            // rows with a different id do.
            if (IsModify == '0')
            {
                strSql = "SELECT ID FROM SURGEONMASTER WHERE ERPCODE='" + EscapeSql(txtERPCode.Text.Trim()) + "'";
            }
            else
            {
                strSql = "SELECT ID FROM SURGEONMASTER WHERE ERPCODE='" + EscapeSql(txtERPCode.Text.Trim()) + "' and id <> '" + EscapeSql(strId) + "'";
            }

            OdbcDataReader dr = dmGen.SearchRecord(strConn, strSql);
            // HasRows is read before Close, because the reader's result is no longer available
            // once it is closed.
            bool hasRows = dr.HasRows;
            dr.Close();

            // A duplicate sets errLabel, which also keeps the popup open in the finally block.
            if (hasRows)
            {
                errLabel.Text = "ERPCode Already Exist";
            }
            else
            {

                // strId stays "0" in add mode, so this branch chooses between update and insert.
                if (strId != null && strId != "" && strId != "0")
                {
                    strSql = "update dbo.SURGEONMASTER set SurgeonName = '" + EscapeSql(txtName.Text) + "', ERPCode='" + EscapeSql(txtERPCode.Text) + "', ContactNo = '" + EscapeSql(txtContactNo.Text) + "', EMailId='" + EscapeSql(txtEmailId.Text) + "', AreaId='" + EscapeSql(txtAreaID.Text) + "' where Id ='" + EscapeSql(strId) + "'";
                }
                else
                {
                    // With no column list, the values must follow the table's column order: name,
                    // ERP code, contact number, email, area id.
                    strSql = "Insert Into SURGEONMASTER Values('" + EscapeSql(txtName.Text) + "','" + EscapeSql(txtERPCode.Text) + "','" + EscapeSql(txtContactNo.Text) + "','" + EscapeSql(txtEmailId.Text) + "','" + EscapeSql(txtAreaID.Text) + "')";
                }
                dmGen.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strSql);
            }
        }
        catch (Exception strEx)
        {
            // Any failure puts its message on the page and, because errLabel is then non-empty,
            // the popup stays open.
            errLabel.Text = strEx.Message;
        }
        finally
        {

            if (con.State == System.Data.ConnectionState.Open)
            {
                con.Close();
            }
            // An empty errLabel means the save ran, so the opener's list is refreshed by clicking
            // its btnSelectedRecord button and the popup closes itself.
            if (errLabel.Text == "")
            {
                Response.Write("<script language='javascript' type='text/javascript'> { window.opener.document.getElementById('btnSelectedRecord').click(); }</script>");
                Response.Write("<script language='javascript' type='text/javascript'> { self.window.close(); }</script>");
            }
        }

    }
    /// <summary>
    /// close the current form
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void btnCancel_Click(object sender, System.EventArgs e)
    {
        // Closes the popup without saving and drops the snapshot stored by Page_Load.
        Response.Write("<script language='javascript'> {self.close();} </script>");
        Session.Remove("valuesBeforeOperation");
    }

    /// <summary>
    /// Code to delete the selected row...operation is performed to check if the data is already in use in other 
    /// database 
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void btnDelete_Click(object sender, System.EventArgs e)
    {
        Session["ErrorLocation"] = "Error in DistributorDetails.aspx.cs :fillCombo()";
        Session["ErrorPosition"] = "Before OdbcConnection()";
        // This local connection hides the page-level con field inside this method.
        OdbcConnection con = new OdbcConnection();
        SqlConnection SqlCon = new SqlConnection(strSqlConn);

        try
        {
            OdbcCommand cmd = new OdbcCommand();
            OdbcTransaction trans;

            trans = null;

            errLabel.Text = "";
            con.ConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            con.Open();
            // The transaction covers only the ODBC delete; the usage count below is read on a
            // separate SQL Server connection.
            trans = con.BeginTransaction();
            cmd.Connection = con;
            cmd.Transaction = trans;
            SqlCon.Open();
            SqlCommand cmdSales = new SqlCommand("select count(*) from SALESADDITIONALDETAILS where SurgeonId= @SurgeonId", SqlCon);
            cmdSales.Parameters.AddWithValue("@SurgeonId", Request.QueryString["Id"] ?? "");
            SqlDataReader drSales = cmdSales.ExecuteReader();
            int DistributorSource = 0;
            // count(*) returns a single row, so this loop reads one value.
            while (drSales.Read())
            {
                DistributorSource = int.Parse(drSales[0].ToString());
            }
            SqlCon.Close();
            string strSql;
            // One or more sales rows referencing the surgeon block the delete; the transaction is
            // then left uncommitted and ends when the connection is closed.
            if (DistributorSource >= 1)
            {
                errLabel.Text = "Surgeon Already Exist in Other Tables.";
            }
            else
            {
                strSql = "DELETE FROM SURGEONMASTER WHERE ID= ?";
                cmd.CommandText = strSql;
                cmd.Parameters.AddWithValue("@ID", Request.QueryString["Id"] ?? "");
                cmd.ExecuteNonQuery();

                // The delete takes effect only after this commit.
                trans.Commit();

            }

            // Refreshes the opener and closes the popup only when the delete ran.
            if (errLabel.Text == "")
            {
                Response.Write("<script language='javascript'> {window.opener.document.getElementById('btnSelectedRecord').click();self.window.close();} </script>");
            }
        }
        catch (OdbcException sqlExp)
        {
            exp.WriteToLog("SurgeonDetails.aspx.cs :fillCombo()", sqlExp.ToString());
        }
        finally
        {
            if (con.State == System.Data.ConnectionState.Open)
            {
                con.Close();
            }
        }
    }

    /// <summary>
    /// This will write the java script..to open the new window in code behaind
    /// called by all buttons which require a new window to be called
    /// getscript open the file with the corresponding values given in the contents
    /// </summary>
    /// <param name="contents"></param>
    void GetScript(string contents)
    {
        // Opens a blank 400x200 window, then sends it to the given address, which is inserted into
        // the script as written.
        string Script = "<Script language=javascript>mywin=window.open('','_blank','status=no,location=center,scrollbars=1,width=400,height=200,left=280,top=220');mywin.location.href='" + contents + "';mywin.focus();</script>";

        Response.Write(Script);
    }

    private void btnAddArea_Click(object sender, System.EventArgs e)
    {
        // Opens the area page for the AREA group with an empty ID.
        string strUpdatePath = "AddNewArea.aspx?Group=AREA&ID=";
        GetScript(strUpdatePath);
    }
    protected void btnAddArea_Click1(object sender, EventArgs e)
    {

    }

}
