/*
 * Edits one distributor-division verification record in a popup window. Page_Load opens the ODBC
 * connection and fills both drop-downs. When the query string carries a distributor and division
 * pair, it reads the stored row to preset the selections, the checkbox and the from-date label. It
 * then enables Update and Delete from the names in the user's role-access XML file.
 * btnUpdate_Click inserts or updates the row and btnDelete_Click deletes it; on success each
 * clicks btnSelectedRecord in the opener window and closes the popup. The query string ID and
 * DIVISIONID values identify the original record on every postback.
 */
#region Import
using System;
using System.Data.Odbc;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Globalization;
using ConfigS;
using System.Xml;
using clsConfig;
using prjGridNavigator;
using System.Data.SqlClient;
#endregion

public partial class DistributorDivisionVerificationDetails : System.Web.UI.Page
{
    #region "Var DECLARATION "
    GenClass dmGen = new GenClass();
    DistributorClass dmDistributor = new DistributorClass();
    /// <summary>
    /// Used only by Page_Load's edit-mode lookup; a new page instance is built per request, so its
    /// parameters are added once per request.
    /// </summary>
    OdbcCommand cm = new OdbcCommand();
    Export exp = new Export();
    string strConn;
    string strSqlConn;
    /// <summary>
    /// Filled from the stored row on first load, and from the checkbox in btnUpdate_Click before it
    /// is written back as "True" or "False".
    /// </summary>
    bool IsValidated;
    string strLoginId;
    string strAreaId;
    Report rpt = new Report();
    string strSql;
    AreaTree areaObj = new AreaTree();
    string strValidatedFromDate;
    /// <summary>
    /// Created afresh in every Page_Load; btnUpdate_Click reuses it because Load runs before click
    /// events, but must reopen it since Load's finally closes it.
    /// </summary>
    OdbcConnection con;

    #endregion

    #region Page Events
    protected void Page_Load(object sender, EventArgs e)
    {
        strConn = System.Configuration.ConfigurationSettings.AppSettings["connectionstring"];
        strSqlConn = System.Configuration.ConfigurationSettings.AppSettings["SqlConnectionString"];
        strLoginId = (string)Session["LoginId"];
        strAreaId = (string)Session["UserAreaID"];
        // Built on postbacks too, so the button handlers always find a connection object.
        con = new OdbcConnection(strConn);
        try
        {
            con.Open();

            // First request only; on postbacks the drop-downs, checkbox and label keep their
            // contents through view state.
            if (!Page.IsPostBack)
            {
                lblDistributor.Text = dmGen.getLabelName("DISTRIBUTOR");
                lblDivision.Text = dmGen.getLabelName("DIVISION");

                DateTime dt = System.DateTime.Today;

                // Defaults the from-date label to today; it is replaced below when the stored row
                // has a date, and btnUpdate_Click saves this label text as the date.
                lblFromDt.Text = dt.Day + "-" + rpt.getMonthInWords(dt.Month) + "-" + dt.Year;

                try
                {
                    // Must run before SelectedValue is set below, since selecting a value that is
                    // not yet in a list throws.
                    fillCombo();
                    // QueryString lookups ignore case, so "id" and "ID" are the same key; a
                    // missing parameter gives null, which is not "", so only an explicitly empty
                    // id leads to Add mode.
                    if (Request.QueryString["id"] != "")
                    {
                        cm.Connection = con;

                        if (Request.QueryString["ID"] != "")
                        {
                            Session["DistributorId"] = Request.QueryString["ID"];
                        }

                        if (Request.QueryString["DIVISIONID"] != "")
                        {
                            Session["DivisionId"] = Request.QueryString["DIVISIONID"];
                        }

                        // ODBC binds "?" markers by position and ignores the parameter names, so
                        // the two AddWithValue calls must stay in this order.
                        cm.CommandText = "select DistributorId, DivisionId, IsValidated, ValidatedFromDate from dbo.DistributorDivisionVerification where DistributorId = ? and DivisionId = ?";
                        // The ?? "" makes a missing parameter match no row instead of binding
                        // null.
                        cm.Parameters.AddWithValue("@DistributorId", Request.QueryString["ID"] ?? "");
                        cm.Parameters.AddWithValue("@DivisionId", Request.QueryString["DIVISIONID"] ?? "");
                        OdbcDataReader odbcDR = cm.ExecuteReader();
                        // Only the first row is read; if none matches, the form stays in edit mode
                        // with default values.
                        if (odbcDR.Read())
                        {
                            try
                            {
                                // Trim removes surrounding spaces so a padded column value can
                                // still match a list item value; an unmatched value throws and is
                                // caught below.
                                ddlDistributor.SelectedValue = odbcDR["DistributorId"].ToString().Trim();
                                ddlDivision.SelectedValue = odbcDR["DivisionId"].ToString().Trim();

                                // A DBNull in this column makes the cast throw; the catch then
                                // leaves the date label at today.
                                IsValidated = (Boolean)odbcDR["IsValidated"];

                                if (IsValidated == true)
                                {
                                    chkIsValidated.Checked = true;
                                }
                                else
                                {
                                    chkIsValidated.Checked = false;
                                }

                                if (odbcDR["ValidatedFromDate"] != System.DBNull.Value)
                                {
                                    // Takes the first ten characters of the value's string form,
                                    // swaps '-' for '/', and parses them as dd/MM/yyyy. That
                                    // string form depends on the server culture; text whose first
                                    // ten characters do not fit two-digit day, two-digit month and
                                    // four-digit year throws FormatException, which the catch
                                    // handles.
                                    DateTime dtValidatedFromDate = DateTime.ParseExact(odbcDR["ValidatedFromDate"].ToString().Substring(0, 10).Replace("-", "/"), "dd/MM/yyyy", CultureInfo.InvariantCulture);
                                    // Shown as dd/MMM/yyyy, and this text is what btnUpdate_Click
                                    // later stores.
                                    lblFromDt.Text = dtValidatedFromDate.ToString("dd/MMM/yyyy");
                                }
                            }
                            catch (Exception exp)
                            {
                                // The catch variable hides the Export field, so the field is
                                // reached through this.exp.
                                this.exp.WriteToLog("DistributorDivisionVerificationDetails.aspx.cs :Page_Load()", exp.ToString());
                                errLabel.Text = "The stored record could not be loaded completely: " + exp.Message;
                            }
                        }
                    }
                    else
                    {
                        // Add mode: there is nothing to delete, and the save button is relabelled.
                        btnDelete.Visible = false;
                        btnUpdate.Text = "Add";
                        lblMode.Text = "Add: New ";
                    }
                }
                catch (OdbcException exp)
                {
                    // Only ODBC errors stop here; any other exception goes to the outer catch and
                    // skips the role-access step below.
                    this.exp.WriteToLog("DistributorDivisionVerificationDetails.aspx.cs :Page_Load()", exp.ToString());
                }
            }

            // Runs on every request, so button enablement is recomputed on each postback. The file
            // name is the login id plus "RoleAccess.XML"; if the file is missing, the outer catch
            // logs it and the buttons keep their markup state.
            XmlTextReader reader1 = new XmlTextReader(HttpContext.Current.Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML"));
            reader1.WhitespaceHandling = WhitespaceHandling.None;

            XmlDocument doc = new XmlDocument();
            doc.Load(reader1);
            reader1.Close();

            XmlNode xnod = doc.DocumentElement;
            // Flattens every text value in the document into lbNodes, whose entries are matched
            // below.
            AddWithChildren(xnod, 1);

            foreach (ListItem item in lbNodes.Items)
            {
                // ListItem.ToString returns the item's text, so a permission must match these
                // strings exactly, including case and spaces.
                switch (item.ToString())
                {
                    case "DistributorDivisionVerification - Edit":
                        {
                            // Edit right counts only when editing, which includes a missing id
                            // parameter because null is not "".
                            if (Request.QueryString["id"] != "")
                            {
                                btnUpdate.Enabled = true;
                            }
                            break;
                        }
                    case "DistributorDivisionVerification - Add":
                        {
                            // Add right counts only when id is exactly ""; a missing parameter
                            // gives null and does not match.
                            if (Request.QueryString["id"] == "")
                            {
                                btnUpdate.Enabled = true;
                            }
                            break;
                        }
                    case "DistributorDivisionVerification - Delete":
                        btnDelete.Enabled = true;
                        break;
                }
            }
        }
        catch (Exception exp)
        {
            this.exp.WriteToLog("DistributorDivisionVerificationDetails.aspx.cs :Page_Load()", exp.ToString());
        }
        finally
        {
            // Load always closes the connection, which is why btnUpdate_Click reopens it.
            if (con.State == System.Data.ConnectionState.Open)
            {
                con.Close();
            }
            // An expiry date in the past plus no-cache makes the browser fetch the popup anew each
            // time instead of showing a stale copy.
            Response.Buffer = true;
            Response.ExpiresAbsolute = DateTime.Now.AddDays(-1d);
            Response.Expires = 0;
            Response.CacheControl = "no-cache";
        }
    }

    /// <summary>
    /// Walks the XML tree depth-first and adds the Value of each node that has one. Element nodes
    /// have a null Value, so only text-like children are listed, and only elements are descended
    /// into. For example, &lt;Roles&gt;&lt;R&gt;DistributorDivisionVerification -
    /// Edit&lt;/R&gt;&lt;/Roles&gt; adds just that one string.
    /// </summary>
    private void AddWithChildren(XmlNode xnod, int intLevel)
    {
        string spacer = new String(' ', 2 * intLevel);
        string strDisplayData;

        strDisplayData = xnod.Value;

        if (strDisplayData != null)
        {
            strDisplayData = (strDisplayData);

            lbNodes.Items.Add(strDisplayData);
        }

        if (xnod.NodeType == XmlNodeType.Element)
        {
            XmlNamedNodeMap xnodAttrs = xnod.Attributes;

            foreach (XmlNode xnodAttr in xnodAttrs)
            {

            }

            // Children are visited in document order through the sibling chain, so lbNodes keeps
            // the file's order.
            if (xnod.HasChildNodes)
            {
                XmlNode xnodWorking;
                for (xnodWorking = xnod.FirstChild; xnodWorking != null; xnodWorking = xnodWorking.NextSibling)
                {
                    AddWithChildren(xnodWorking, intLevel + 1);
                }
            }
        }
    }

    private void fillCombo()
    {
        try
        {
            // Index 0 becomes a placeholder item that btnUpdate_Click treats as "nothing selected"
            // through SelectedIndex != 0.
            ddlDivision.DataSource = dmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", "select Id, Name from SUBGROUPMASTER where GroupId = 'DIVISION' order by Name");
            ddlDivision.DataTextField = "Name";
            ddlDivision.DataValueField = "id";
            ddlDivision.DataBind();
            // Drops the label's last two characters, so a label reading "Division :" would give
            // "Select Division"; a label shorter than two characters makes Substring throw.
            ddlDivision.Items.Insert(0, "Select " + lblDivision.Text.Substring(0, lblDivision.Text.Length - 2));

            // Lists distributors in any area whose AreaParentId contains one of the login's mapped
            // area ids; LIKE with '%' on both sides matches the id anywhere in that text.
            ddlDistributor.DataSource = dmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", "select distinct DistributorId as id,Distributor as name from PDistributor where areaid in(SELECT AreaId FROM AreaParentList,(select UserAreaId from UserAreaMapping where UserId = '" + strLoginId + "') as a where AreaParentId like ('%' + a.UserAreaId + '%')) order by name");
            ddlDistributor.DataTextField = "Name";
            ddlDistributor.DataValueField = "id";
            ddlDistributor.DataBind();
            ddlDistributor.Items.Insert(0, "Select " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2));
        }
        catch (OdbcException exp)
        {
            // Only ODBC errors are caught and logged; the lists are then left unfilled.
            this.exp.WriteToLog("DistributorDivisionVerification.aspx.cs :fillCombo()", exp.ToString());
        }
    }
    #endregion

    #region Page Control Events
    /// <summary>
    /// Wires the button handlers and Page_Load before base.OnInit raises the Init event.
    /// </summary>
    protected override void OnInit(EventArgs e)
    {
        this.InitializeComponent();
        base.OnInit(e);
    }

    private void InitializeComponent()
    {
        this.btnUpdate.Click += new System.EventHandler(this.btnUpdate_Click);
        this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
        this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
        this.Load += new System.EventHandler(this.Page_Load);
    }

    /// <summary>
    /// Validates both selections, rejects a duplicate pair, then inserts or updates the row. On any
    /// error, errLabel is filled and the popup stays open.
    /// </summary>
    private void btnUpdate_Click(object sender, System.EventArgs e)
    {
        try
        {
            errLabel.Text = "";

            if (ddlDistributor.SelectedIndex != 0 && ddlDivision.SelectedIndex != 0)
            {
                if (chkIsValidated.Checked == true)
                {
                    IsValidated = true;
                }
                else
                {
                    IsValidated = false;
                }

                // The label holds today's date or the stored date; the else branch only fills the
                // gap if the label is empty.
                if (lblFromDt.Text.Length > 0)
                {
                    strValidatedFromDate = lblFromDt.Text;
                }
                else
                {
                    strValidatedFromDate = DateTime.Now.ToString("dd-MMM-yyyy");
                }

                string strSql;
                strSql = "select DistributorId from dbo.DistributorDivisionVerification where DistributorId = ? and DivisionId = ?";

                // Page_Load closed this connection at the end of Load.
                if (con.State != System.Data.ConnectionState.Open)
                {
                    con.Open();
                }

                OdbcCommand cmdCheck = new OdbcCommand(strSql, con);
                cmdCheck.Parameters.AddWithValue("@DistributorId", ddlDistributor.SelectedValue.ToString());
                cmdCheck.Parameters.AddWithValue("@DivisionId", ddlDivision.SelectedValue.ToString());

                bool blnExists;
                using (OdbcDataReader MyDataReader = cmdCheck.ExecuteReader())
                {
                    // A matching row counts as a duplicate only when the selected pair differs
                    // from the record being edited, so saving the same pair again still updates.
                    // For example, editing ID=D1, DIVISIONID=V1 without changing either finds a
                    // row but sets blnExists false. In Add mode both query values are empty, so
                    // any match counts.
                    blnExists = MyDataReader.HasRows && !(ddlDistributor.SelectedValue.ToString() == Request.QueryString["ID"] && ddlDivision.SelectedValue.ToString() == Request.QueryString["DIVISIONID"]);
                }

                if (blnExists)
                {
                    errLabel.Text = "Same entry already exist";
                }
                else
                {
                    // Add mode needs both parameters to be exactly ""; otherwise the update below
                    // is keyed on the original pair.
                    if (Request.QueryString["DivisionId"] == "" && Request.QueryString["ID"] == "")
                    {
                        // VALUES lists no columns, so the four markers follow the table's column
                        // order: DistributorId, DivisionId, IsValidated, ValidatedFromDate.
                        strSql = "insert into DistributorDivisionVerification values (?,?,?,?)";
                        OdbcCommand cmdInsert = new OdbcCommand(strSql, con);
                        cmdInsert.Parameters.AddWithValue("@DistributorId", ddlDistributor.SelectedValue.ToString());
                        cmdInsert.Parameters.AddWithValue("@DivisionId", ddlDivision.SelectedValue.ToString());
                        cmdInsert.Parameters.AddWithValue("@IsValidated", IsValidated.ToString());
                        cmdInsert.Parameters.AddWithValue("@ValidatedFromDate", strValidatedFromDate);
                        cmdInsert.ExecuteNonQuery();
                    }
                    else
                    {
                        // The key columns are rewritten too; the last two markers take the
                        // original pair from the query string. The AddWithValue order must match
                        // the six markers.
                        strSql = "update DistributorDivisionVerification set IsValidated = ?, ValidatedFromDate = ?, DistributorId = ?, DivisionId = ? where DistributorId = ? and DivisionId = ?";
                        OdbcCommand cmdUpdate = new OdbcCommand(strSql, con);
                        cmdUpdate.Parameters.AddWithValue("@IsValidated", IsValidated.ToString());
                        cmdUpdate.Parameters.AddWithValue("@ValidatedFromDate", strValidatedFromDate);
                        cmdUpdate.Parameters.AddWithValue("@DistributorId", ddlDistributor.SelectedValue.ToString());
                        cmdUpdate.Parameters.AddWithValue("@DivisionId", ddlDivision.SelectedValue.ToString());
                        cmdUpdate.Parameters.AddWithValue("@OrigDistributorId", Request.QueryString["ID"]);
                        cmdUpdate.Parameters.AddWithValue("@OrigDivisionId", Request.QueryString["DIVISIONID"]);
                        cmdUpdate.ExecuteNonQuery();
                    }
                }
            }
            else
            {
                errLabel.Text = "Please Select " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2) + " and " + lblDivision.Text.Substring(0, lblDivision.Text.Length - 2);
            }
        }
        catch (Exception Ex)
        {
            // Any failure's message lands in errLabel, which keeps the finally block from closing
            // the window.
            errLabel.Text = Ex.Message;
        }
        finally
        {
            if (con.State == System.Data.ConnectionState.Open)
            {
                con.Close();
            }
            // Only a clean save clicks the opener's btnSelectedRecord and closes the popup.
            if (errLabel.Text == "")
            {
                Response.Write("<script language='javascript' type='text/javascript'> { window.opener.document.getElementById('btnSelectedRecord').click(); }</script>");
                Response.Write("<script language='javascript' type='text/javascript'> { self.window.close(); }</script>");
            }
        }
    }

    void btnCancel_Click(object sender, System.EventArgs e)
    {
        Response.Write("<script language='javascript'> {self.close();} </script>");
        // Clears a session entry when the popup is dismissed.
        Session.Remove("valuesBeforeOperation");
    }

    /// <summary>
    /// Deletes by the currently selected pair, not the query-string pair, on a connection of its
    /// own.
    /// </summary>
    void btnDelete_Click(object sender, System.EventArgs e)
    {
        OdbcConnection MyConnection = new OdbcConnection();
        SqlConnection MySqlConnection = new SqlConnection(this.strSqlConn);
        try
        {
            OdbcCommand MyCommand = new OdbcCommand();
            OdbcTransaction objSQLTrans = null;

            errLabel.Text = "";

            try
            {
                string strDelQuery = "DELETE FROM DistributorDivisionVerification WHERE DistributorId=? and DivisionId=?";
                MyConnection.ConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];
                MyConnection.Open();
                MyCommand.Connection = MyConnection;
                MyCommand.CommandText = strDelQuery;
                MyCommand.Parameters.AddWithValue("@DistributorId", ddlDistributor.SelectedValue.ToString());
                MyCommand.Parameters.AddWithValue("@DivisionId", ddlDivision.SelectedValue.ToString());
                MyCommand.ExecuteNonQuery();
            }
            catch (OdbcException Ex)
            {
                if (objSQLTrans != null)
                    objSQLTrans.Rollback();
                // Writes the message straight into the response, as well as into errLabel.
                Response.Write("Can't Delete Record !" + Ex.Message);
                errLabel.Text = "Can't Delete Record !" + Ex.Message;
            }
            finally
            {
                MyConnection.Close();
            }
            // On success, clicks the opener's btnSelectedRecord and closes the popup in one
            // script.
            if (errLabel.Text == "")
            {
                Response.Write("<script language='javascript'> {window.opener.document.getElementById('btnSelectedRecord').click();self.window.close();} </script>");
            }
        }
        catch (OdbcException exp)
        {
            this.exp.WriteToLog("DistributorDivisionVerificationDetails : btnDelete_Click()", exp.ToString());
        }
        finally
        {
            if (MyConnection.State == System.Data.ConnectionState.Open)
            {
                MyConnection.Close();
            }
        }
    }

    private void GetScript(string contents)
    {
        // Opens a 400 by 200 window and points it at contents, which is placed inside a JavaScript
        // string literal.
        string loadscript = "<Script language=javascript>" + "mywin=window.open('','_blank','status=no,location=center,scrollbars=1,width=400,height=200,left=280,top=220');" + "mywin.location.href='" + contents + "';mywin.focus();</script>";
        Response.Write(loadscript);
    }

    #endregion
}
