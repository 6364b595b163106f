/*
 * Adds or edits one SUBGROUPMASTER row through the Brands helper, inside a pop-up window.
 * Page_Load reads Group and ID from the query string. On the first request with a non-empty ID, it
 * fills the name and alias boxes from GetBrandName. btnAdd_Click calls Edit when ID is non-empty
 * and Add otherwise, writes audit entries before and after the call, and then closes the window
 * with a script. The session keys ErrorLocation and ErrorPosition record the last stage reached.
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

public partial class frmAddNewItemClass : System.Web.UI.Page
{ 
    protected System.Web.UI.WebControls.Label lblMode;
    protected System.Web.UI.WebControls.TextBox txtName;
    protected System.Web.UI.WebControls.RequiredFieldValidator Requiredfieldvalidator1;
    protected System.Web.UI.WebControls.TextBox txtAlias;
    protected System.Web.UI.WebControls.RequiredFieldValidator Requiredfieldvalidator15;
    protected System.Web.UI.WebControls.Label lblErpCode;
    protected System.Web.UI.WebControls.TextBox txtErpCode;
    protected System.Web.UI.WebControls.Button btnAdd;
    protected System.Web.UI.WebControls.Button btnDelete;
    protected System.Web.UI.WebControls.Button btnCancel;
    protected System.Web.UI.HtmlControls.HtmlForm Form1;
  

    string connectionString;
    string Group;
    string Id;
    char Check;

    Export exp = new Export();
    OdbcDataReader reader;
    AreaTree areaObj = new AreaTree();
    GenClass genObj = new GenClass();
    Brands itemClass = new Brands();

    private void Page_Load(object sender, System.EventArgs e)
    {
        // Group and Id are read again on every request, postbacks included, because page fields do
        // not survive between requests. btnAdd_Click relies on them being set here first.
        Group = Request.QueryString["Group"];
        Id = Request.QueryString["ID"];

        connectionString = ConfigurationSettings.AppSettings["ConnectionString"];


        // The boxes are filled only on the first request, so that a postback keeps what the user
        // typed instead of reloading the stored values.
        if (!IsPostBack && Id != "")
        {
            reader = itemClass.GetBrandName(connectionString, Group, Id);
            try
            {
                // Only the first row is used; if no row comes back, both boxes stay empty.
                if (reader.Read())
                {
                    txtName.Text = reader.GetValue(reader.GetOrdinal("Name")).ToString();
                    txtAlias.Text = reader.GetValue(reader.GetOrdinal("Alias")).ToString();
                }
            }
            finally
            {
                // Closing in finally releases the reader even when a column lookup throws.
                reader.Close();
            }
        }

    }

    protected override void OnInit(EventArgs e)
    {
        // CODEGEN: This call is required by the ASP.NET Web Form Designer.
        InitializeComponent();
        base.OnInit(e);
    }

    /// <summary>
    /// Wires the click and load handlers; it runs from OnInit, before the Load event fires.
    /// </summary>
    private void InitializeComponent()
    {
        this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
        this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
        this.Load += new System.EventHandler(this.Page_Load);
    }

    private void btnCancel_Click(object sender, EventArgs e)
    {
        // The written script closes the pop-up on the client; nothing is saved.
        string strScript = "<SCRIPT language=javascript>window.close();</SCRIPT>";
        Response.Write(strScript);
    }

    private void btnAdd_Click(object sender, EventArgs e)
    {
        // These session values are updated before each stage, so after a failure ErrorPosition
        // names the last stage that was reached.
        Session["ErrorLocation"] = "Error in AddNewItemClass.aspx.cs:In btnAdd_Click()";
        Session["ErrorPosition"] = "Before GetNextID()";
        try
        {
            connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            // The next Id is passed through FillZero with width 15; only the Add branch below uses
            // Nextid.
            string Nextid = genObj.FillZero(genObj.GetNextID(connectionString, "SUBGROUPMASTER", "Id"), 15);

            // Name and alias must both be non-blank after trimming; otherwise the handler ends
            // silently and the window stays open.
            if (txtName.Text.Trim() != "" && txtAlias.Text.Trim() != "")
            {
                if (Id != "")
                {
                    Session["ErrorPosition"] = "Before Edit()";
                    areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "before Updating Subgroupmaster", System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                    // Unboxing throws if flagIsDiffImport is missing from the session, and that
                    // exception is not caught below, because only OdbcException is handled.
                    bool IsDiffImport = (bool)Session["flagIsDiffImport"];
                   
                    // Edit receives the name and alias as typed, while Add below receives them
                    // trimmed; the ERP code is trimmed in both cases.
                    itemClass.Edit(connectionString, Group, Id, txtName.Text, txtAlias.Text, Check, IsDiffImport,txtErpCode.Text.Trim());
                    areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Updated Subgroupmaster", System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                }
                else
                {
                    Session["ErrorPosition"] = "Before Add()";
                    areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Before Inserting Into Subgroupmaster", System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                    itemClass.Add(connectionString, Nextid, Group, txtName.Text.Trim(), txtAlias.Text.Trim(), Check, txtErpCode.Text.Trim());
                    areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Inserted Into Subgroupmaster", System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                }
                // This line is reached only when the write returns without throwing, so a failed
                // save leaves the window open.
                string strScript = "<SCRIPT language=javascript>window.close();</SCRIPT>";
                Response.Write(strScript);
            }
        }
        catch (OdbcException odbcEx)
        {
            // ODBC errors are logged and not rethrown, so the user sees the page post back with no
            // message.
            exp.WriteToLog("AddNewItemClass.aspx.cs:btnAdd_Click()", odbcEx.ToString());
        }
    }
}
