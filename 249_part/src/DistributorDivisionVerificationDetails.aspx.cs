/*
 * Serves a popup page for adding, editing and deleting one distributor/division verification row,
 * keyed by the distributor and division ids in the query string. On first load it fills both
 * dropdowns, reads any matching row through a parameterised ODBC query and copies its flag and
 * date into the controls. On every load it flattens the user's role XML file into a list box and
 * enables the Update and Delete buttons whose permission titles appear there. The button handlers
 * build SQL text from quote-doubled values and run it through the GenClass helper. When no error
 * message was set, they make the opener window refresh and close this one.
 */
using System;
using System.Collections;
using System.Configuration;
using System.Data;
using System.Data.Odbc;
using System.Data.SqlClient;
using System.Linq;
using System.Web;
using System.Web.Profile;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Linq;
using System.Xml;

/// <summary>
/// Implements IRequiresSessionState because the page reads the login and area ids from session
/// state and writes the selected ids back to it.
/// </summary>
public class DistributorDivisionVerificationDetails : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    GenClass dmGen = new GenClass();
    DistributorClass dmDistributor = new DistributorClass();
    /// <summary>
    /// Shared command used only by the edit branch of Page_Load, which attaches it to con before
    /// running it.
    /// </summary>
    OdbcCommand cm=new OdbcCommand();
    Export exp = new Export();
    Report rpt = new Report();
    AreaTree areaObj = new AreaTree();

    string strConn;
    string strSqlConn;
    /// <summary>
    /// Carries the verification flag from the reader or checkbox into the SQL text; a new page
    /// instance exists per request, so it never survives between requests.
    /// </summary>
    bool IsValidated;
    string strLoginId;
    string strAreaId;
    string strSql;
    string strValidatedFromDate;
    /// <summary>
    /// Opened at the start of Page_Load and closed in its finally block; the handlers close it
    /// again only if it is still open.
    /// </summary>
    OdbcConnection con;

    protected HtmlHead HEAD1;
    protected ScriptManager Scriptmanager3;
    protected Label lblMode;
    protected Label lblDistributor;
    protected DropDownList ddlDistributor;
    protected Label lblDivision;
    protected DropDownList ddlDivision;
    protected Label lblValidatedFromDate;
    protected TextBox lblFromDt;
    protected AjaxControlToolkit.CalendarExtender CalendarExtender1;
    protected CheckBox chkIsValidated;
    protected ListBox lbNodes;
    protected Label errLabel;
    protected Button btnUpdate;
    protected Button btnDelete;
    protected Button btnCancel;
    protected HtmlForm Form1;

    protected void Page_Load(object sender, EventArgs e)
    {
        strConn = ConfigurationSettings.AppSettings["connectionstring"];
        strSqlConn = ConfigurationSettings.AppSettings["SqlConnectionString"];
        strLoginId = (string)Session["LoginId"];
        strAreaId = (string)Session["UserAreaID"];
        con = new OdbcConnection(strConn);
        try
        {
            con.Open();
            if (!Page.IsPostBack)
            {
                lblDistributor.Text = dmGen.getLabelName("DISTRIBUTOR");
                lblDivision.Text = dmGen.getLabelName("DIVISION");
                DateTime dt = System.DateTime.Today;
                // Today's date is the default and is replaced below when the stored row has a
                // ValidatedFromDate.
                lblFromDt.Text = dt.Day + "-" + rpt.getMonthInWords(dt.Month) + "-" + dt.Year;
                try
                {
                    fillCombo();

                    // Query string lookups ignore case, so this is the same key as "ID"; an absent
                    // parameter yields null, which is not "", so only an explicitly empty id
                    // reaches the Add branch.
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

                        // ODBC binds "?" markers by position and ignores parameter names, so the
                        // two AddWithValue calls must stay in this order; a missing id becomes ""
                        // and matches no row.
                        cm.CommandText = "select DistributorId, DivisionId, IsValidated, ValidatedFromDate from dbo.DistributorDivisionVerification where DistributorId = ? and DivisionId = ?";
                        cm.Parameters.AddWithValue("@DistributorId", Request.QueryString["ID"] ?? "");
                        cm.Parameters.AddWithValue("@DivisionId", Request.QueryString["DIVISIONID"] ?? "");
                        OdbcDataReader dr1 = cm.ExecuteReader();
                        if (dr1.Read())
                        {
                            try
                            {
                                // Values are trimmed so padded column text matches the dropdown
                                // item values; setting SelectedValue to a value absent from a
                                // filled list throws, which the inner catch reports.
                                ddlDistributor.SelectedValue = dr1["DistributorId"].ToString().Trim();
                                ddlDivision.SelectedValue = dr1["DivisionId"].ToString().Trim();
                                // The direct cast needs the column to come back as a boolean; a
                                // NULL value throws here and skips the date below.
                                IsValidated = (bool)dr1["IsValidated"];
                                if (IsValidated)
                                {
                                    chkIsValidated.Checked = true;
                                }
                                else
                                {
                                    chkIsValidated.Checked = false;
                                }
                                if (dr1["ValidatedFromDate"] != DBNull.Value)
                                {
                                    DateTime date;
                                    // Takes the first ten characters, turns dashes into slashes
                                    // and parses them as day/month/year, so text of the form
                                    // dd-MM-yyyy... becomes dd/MM/yyyy and is shown with a
                                    // three-letter month.
                                    date = DateTime.ParseExact(dr1["ValidatedFromDate"].ToString().Substring(0, 10).Replace("-", "/"), "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);
                                    lblFromDt.Text = date.ToString("dd/MMM/yyyy");
                                }
                            }
                            catch (Exception ex2)
                            {
                                exp.WriteToLog("DistributorDivisionVerificationDetails.aspx.cs :Page_Load()", ex2.ToString());
                                // Controls set before the failing step keep their loaded values;
                                // the rest keep their defaults.
                                errLabel.Text = "The stored record could not be loaded completely: " + ex2.Message;
                            }

                        }
                        
                    }
                    else
                    {
                        btnDelete.Visible = false;
                        btnUpdate.Text = "Add";
                        lblMode.Text = "Add: New ";
                    }
                }
                catch (OdbcException ex1)
                {
                    exp.WriteToLog("DistributorDivisionVerificationDetails.aspx.cs :Page_Load()", ex1.ToString());
                }


            }
            // Runs on every request, postbacks included, because button enabled states are set
            // again each time from the user's role file.
            XmlTextReader reader;
            XmlDocument doc = new XmlDocument();
            // The role file name is the login id followed by "RoleAccess.XML" in the treeimgs
            // folder; a missing file throws and the outer catch logs it, leaving the buttons as
            // they were.
            reader = new XmlTextReader(HttpContext.Current.Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML"));
            reader.WhitespaceHandling = WhitespaceHandling.None;
            // With no resolver, external resources referenced by the file are not fetched while
            // loading.
            reader.XmlResolver = null;
            doc.Load(reader);
            reader.Close();
            XmlNode mInfo;
            mInfo = doc.DocumentElement;
            AddWithChildren(mInfo, 1);
            IEnumerator en = lbNodes.Items.GetEnumerator();
            while (en.MoveNext())
            {
                string title;
                title = en.Current.ToString();
                // The loop only ever enables buttons, so a title missing from the role file leaves
                // the button in whatever state the markup gave it.
                switch (title)
                {
                    case "DistributorDivisionVerification - Edit":
                        // Edit rights enable Update for any id other than an empty one, while Add
                        // rights below enable it only for an empty id.
                        if (Request.QueryString["id"] != "")
                        {
                            btnUpdate.Enabled = true;
                        }
                        break;
                    case "DistributorDivisionVerification - Add":
                        if (Request.QueryString["id"] == "")
                        {
                            btnUpdate.Enabled = true;
                        }
                        break;
                    case "DistributorDivisionVerification - Delete":
                        btnDelete.Enabled = true;
                        break;
                    default:
                        break;

                }
            }

        }
        

        catch (Exception ex)
        {
            exp.WriteToLog("DistributorDivisionVerificationDetails.aspx.cs :Page_Load()", ex.ToString());
        }
        finally
        {
            // Runs after both success and failure, so the connection opened above is not left
            // open.
            if (con.State == System.Data.ConnectionState.Open)
            {
                con.Close();
            }
            Response.Buffer = true;
            // A past absolute expiry, zero relative expiry and no-cache make the browser fetch the
            // record again instead of showing a cached copy.
            Response.ExpiresAbsolute = System.DateTime.Now.AddDays(-1d);
            Response.Expires = 0;
            Response.CacheControl = "no-cache";
        }

    }

    /// <summary>
    /// Walks the XML depth first, parent before children, adding each node's Value to lbNodes.
    /// </summary>
    private void AddWithChildren(XmlNode xnod, int intLevel)
    {
        //This is for adding the root
        string strNodeValue = xnod.Value;
        // Element nodes have a null Value, so only text-like nodes are listed; attributes are not
        // child nodes and are never visited.
        if (strNodeValue != null)
        {
            lbNodes.Items.Add(strNodeValue);
        }
        //Checks if the current node is the element and has child nodes, then calls the function again for each child
        if (xnod.NodeType == XmlNodeType.Element)
        {
            if (xnod.HasChildNodes)
            {
                for (XmlNode child = xnod.FirstChild; child != null; child = child.NextSibling)
                {
                    AddWithChildren(child, intLevel + 1);
                }
            }

        }
    }

    private void fillCombo()
    {
        try
        {
            // Item 0 of each dropdown is a placeholder, which is why btnUpdate_Click rejects
            // SelectedIndex 0.
            ddlDivision.DataSource = dmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", "select Id, Name from SUBGROUPMASTER where GroupId = 'DIVISION' order by Name");
            ddlDivision.DataTextField = "Name";
            ddlDivision.DataValueField = "id";
            ddlDivision.DataBind();
            // The last two characters of the label are dropped, so a label "Division :" (10
            // characters) gives "Select Division"; a label shorter than two characters throws
            // outside the OdbcException catch.
            ddlDivision.Items.Insert(0, "Select " + lblDivision.Text.Substring(0, lblDivision.Text.Length - 2));

            // Lists distributors in areas whose AreaParentId contains the user's mapped area id as
            // a substring, which covers areas beneath the user's area in the parent list.
            ddlDistributor.DataSource = dmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", "select distinct DistributorId as id,Distributor as name from PDistributor where areaid in" + "(SELECT AreaId FROM AreaParentList,(select UserAreaId from UserAreaMapping where UserId = '" + EscapeSql(strLoginId) + "') as a where AreaParentId like ('%' + a.UserAreaId + '%')) order by name");
            ddlDistributor.DataTextField = "Name";
            ddlDistributor.DataValueField = "id";
            ddlDistributor.DataBind();
            ddlDistributor.Items.Insert(0, "Select " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2));
        }
        catch (OdbcException ex1)
        {
            exp.WriteToLog("DistributorDivisionVerification.aspx.cs :fillCombo()", ex1.ToString());
        }
    }

    /// <summary>
    /// Doubles each single quote so a value stays inside its quoted SQL literal; null stays null,
    /// and concatenation turns it into an empty string.
    /// </summary>
    private static string EscapeSql(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }

    protected override void OnInit(EventArgs e)
    {
        // Handlers are wired before base.OnInit so they are in place when the page raises its
        // events.
        InitializeComponent();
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
    /// Typed accessor over the request's profile object.
    /// </summary>
    protected DefaultProfile Profile
    {
        get { return (DefaultProfile)Context.Profile; }
    }
    protected ASP.global_asax ApplicationInstance
    {
        get { return (ASP.global_asax)Context.ApplicationInstance; }
    }

    /// <summary>
    /// Validates the selections, rejects a pair already stored under other keys, then inserts or
    /// updates depending on whether the page was opened with empty ids.
    /// </summary>
    private void btnUpdate_Click(object sender, System.EventArgs e)
    {
        try
        {
            //.. Data validation

            errLabel.Text = "";
            // Index 0 is the placeholder item inserted by fillCombo.
            if (ddlDistributor.SelectedIndex != 0 && ddlDivision.SelectedIndex != 0)
            {
                if (chkIsValidated.Checked)
                {
                    IsValidated = true;
                }
                else
                {
                    IsValidated = false;
                }

                if (lblFromDt.Text.Length > 0)
                {
                    strValidatedFromDate = lblFromDt.Text;
                }
                else
                {
                    DateTime dt = System.DateTime.Now;
                    // An empty date box falls back to the current date, written like the date
                    // strings shown in the box.
                    strValidatedFromDate = dt.ToString("dd-MMM-yyyy");
                }

                string strAlreadyExist;
                strAlreadyExist = "select DistributorId from dbo.DistributorDivisionVerification where DistributorId = '" + EscapeSql(ddlDistributor.SelectedValue.ToString()) + "' and DivisionId = '" + EscapeSql(ddlDivision.SelectedValue.ToString()) + "'";
                OdbcDataReader dr1 = dmGen.SearchRecord(strConn, strAlreadyExist);
                // A match is an error unless it is the row being edited: editing distributor 5 and
                // division 7 and saving 5/7 again passes, while choosing 5/8 when 5/8 exists
                // fails.
                if (dr1.HasRows && !(ddlDistributor.SelectedValue.ToString() == Request.QueryString["ID"] && ddlDivision.SelectedValue.ToString() == Request.QueryString["DIVISIONID"]))
                {
                    errLabel.Text = "Same entry already exist";
                }
                else if (Request.QueryString["DivisionId"] == "" && Request.QueryString["ID"] == "")
                {
                    // Values are given in the table's column order; the boolean concatenates as
                    // "True" or "False".
                    strSql = "insert into DistributorDivisionVerification values ('" + EscapeSql(ddlDistributor.SelectedValue.ToString()) + "','" + EscapeSql(ddlDivision.SelectedValue.ToString()) + "','" + IsValidated + "','" + EscapeSql(strValidatedFromDate) + "')";
                    dmGen.ExecuteSQLStmt(ConfigurationSettings.AppSettings["ConnectionString"], strSql);
                }

                else
                {
                    // The key columns are updated as well, so a record can move to another pair;
                    // the WHERE clause uses the original ids from the query string.
                    strSql = "update DistributorDivisionVerification set IsValidated = '" + IsValidated + "', ValidatedFromDate = '" + EscapeSql(strValidatedFromDate) + "', DistributorId = '" + EscapeSql(ddlDistributor.SelectedValue.ToString()) + "', DivisionId = '" + EscapeSql(ddlDivision.SelectedValue.ToString()) + "' where DistributorId = '" + EscapeSql(Request.QueryString["ID"]) + "' and DivisionId ='" + EscapeSql(Request.QueryString["DIVISIONID"]) + "'";
                    dmGen.ExecuteSQLStmt(ConfigurationSettings.AppSettings["ConnectionString"], strSql);
                }
            }
            else
            {
                errLabel.Text = "Please Select " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2) + " and " + lblDivision.Text.Substring(0, lblDivision.Text.Length - 2);
            }
        }

        catch (System.Exception ex)
        {
            // Setting the message also keeps the window open, because the finally block closes it
            // only when errLabel is empty.
            errLabel.Text = ex.Message;
        }

        finally
        {
            if (con.State == System.Data.ConnectionState.Open)
            {
                con.Close();
            }
            if (errLabel.Text == "")
            {
                // btnSelectedRecord is expected on the opener page; clicking it refreshes that
                // page's data before this popup closes.
                Response.Write("<script language='javascript' type='text/javascript'> { window.opener.document.getElementById('btnSelectedRecord').click(); }</script>");
                Response.Write("<script language='javascript' type='text/javascript'> { self.window.close(); }</script>");
            }
        }

    }
    private void btnCancel_Click(object sender, System.EventArgs e)
    {
        // Closes the popup without saving and drops the "valuesBeforeOperation" session entry.
        Response.Write("<script language='javascript'> {self.close();} </script>");
        Session.Remove("valuesBeforeOperation");
    }
    private void btnDelete_Click(object sender, System.EventArgs e)
    {
        OdbcConnection connection = new OdbcConnection();
        try
        {
            errLabel.Text = "";
            try
            {
                // Deletes by the pair currently selected in the dropdowns, not by the ids in the
                // query string.
                string  query="DELETE FROM DistributorDivisionVerification WHERE DistributorId='" + EscapeSql(ddlDistributor.SelectedValue.ToString()) + "' and DivisionId='" + EscapeSql(ddlDivision.SelectedValue.ToString()) + "'";
                dmGen.ExecuteSQLStmt(ConfigurationSettings.AppSettings["ConnectionString"], query);
            }
            catch (OdbcException ex1)
            {
                // The failure text is written to the response, not to errLabel.
                Response.Write("Can't Delete Record !" + ex1.Message.ToString());
            }
            finally
            {
                connection.Close();
            }
            if (errLabel.Text == "")
            {
                Response.Write("<script language='javascript'> {window.opener.document.getElementById('btnSelectedRecord').click();self.window.close();} </script>");
            }

        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("DistributorDivisionVerificationDetails : btnDelete_Click()", ex.ToString());
        }
        finally
        {
            if (connection.State == System.Data.ConnectionState.Open)
            {
                connection.Close();
            }
        }
    }
    /// <summary>
    /// Writes a script that opens a 400 by 200 popup window and navigates it to the given address.
    /// </summary>
    private void GetScript(string contents)
    {
        string strScript = "<Script language=javascript>" + "mywin=window.open('','_blank','status=no,location=center,scrollbars=1,width=400,height=200,left=280,top=220');" + "mywin.location.href='" + contents + "';" + "mywin.focus();" + "</script>";
        Response.Write(strScript);
    }
  
}
