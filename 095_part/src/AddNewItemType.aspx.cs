/*
 * Adds or edits one record of a group, chosen by the Group and ID query-string values. On the
 * first request Page_Load fills the Name and Alias boxes from itemType when an ID is given. On a
 * postback btnAdd_Click calls itemType.Edit when an ID is given, and itemType.Add with a freshly
 * fetched id otherwise. It writes audit entries before and after the save, and closes the popup
 * through client script. Session ErrorLocation and ErrorPosition record how far the handler got.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using System.Configuration;

public partial class frmAddNewItemType : System.Web.UI.Page
{
    protected System.Web.UI.WebControls.Label lblMode;
    protected System.Web.UI.WebControls.TextBox txtName;
    protected System.Web.UI.WebControls.RequiredFieldValidator Requiredfieldvalidator1;
    protected System.Web.UI.WebControls.TextBox txtAlias;
    protected System.Web.UI.WebControls.RequiredFieldValidator Requiredfieldvalidator15;
    protected System.Web.UI.WebControls.Button btnAdd;
    protected System.Web.UI.WebControls.Button btnDelete;
    protected System.Web.UI.WebControls.Button btnCancel;
    protected System.Web.UI.HtmlControls.HtmlForm Form1;

    protected System.Web.Profile.DefaultProfile Profile { get { return (System.Web.Profile.DefaultProfile)Context.Profile; } }
    protected ASP.global_asax ApplicationInstance { get { return (ASP.global_asax)Context.ApplicationInstance; } }

    /// <summary>
    /// Each page instance builds these helpers anew for every request, so nothing held here
    /// survives between postbacks.
    /// </summary>
    Brands itemType = new Brands();
    Export exp = new Export();
    GenClass genObj = new GenClass();
    AreaTree areaObj = new AreaTree();
    private string connectionString;
    /// <summary>
    /// Group and Id are re-read from the query string on every request, postbacks included, which
    /// is how btnAdd_Click still knows which record it is editing.
    /// </summary>
    private string Group;
    private string Id;
    private char Check;
    private OdbcDataReader reader;

    protected System.Web.UI.WebControls.Label lblErpCode;
    protected System.Web.UI.WebControls.TextBox txtErpCode;

    private void Page_Load(object sender, System.EventArgs e)
    {
        Group = Request.QueryString["Group"];
        Id = Request.QueryString["ID"];
        connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        if (!IsPostBack)
        {
            // Id is null when the ID parameter is absent, and null also differs from "", so only
            // an explicitly empty ID skips loading.
            if (Id != "")
            {
                reader = itemType.GetBrandName(connectionString, Group, Id);
                try
                {
                    // Expects GetBrandName to return at least one row; only the first row's Name
                    // and Alias fill the boxes.
                    reader.Read();
                    txtName.Text = reader.GetValue(reader.GetOrdinal("Name")).ToString();
                    txtAlias.Text = reader.GetValue(reader.GetOrdinal("Alias")).ToString();
                }
                finally
                {
                    // Closing in finally releases the reader even when a column lookup throws.
                    reader.Close();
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
        base.OnInit(e);
    }

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
        this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
        this.Load += new System.EventHandler(this.Page_Load);
    }
    #endregion

    private void btnAdd_Click(object sender, System.EventArgs e)
    {
        Session["ErrorLocation"] = "Error in AddNewItemType.aspx.cs:In btnAdd_Click()";
        Session["ErrorPosition"] = "Before GetNextID()";
        try
        {
            connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            // The next id is fetched before the blank check and on the edit path too, but only the
            // Add branch uses it.
            string nextid = genObj.FillZero(genObj.GetNextID(connectionString, "SUBGROUPMASTER", "Id"), 15);

            // Both boxes must hold non-blank text; otherwise nothing is saved and the popup stays
            // open with no message.
            if (txtName.Text.Trim() != "" & txtAlias.Text.Trim() != "")
            {
                if (Id != "")
                {
                    Session["ErrorPosition"] = "Before Edit()";
                    areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Before Updating Subgroupmaster", System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                    // Throws if the session flag is missing or is not a bool, and only
                    // OdbcException is caught below, so such an error leaves the handler.
                    bool isDiffImport = (bool)(Session["flagIsDiffImport"]);
                    itemType.Edit(connectionString, Group, Id, txtName.Text, txtAlias.Text, Check, isDiffImport, txtErpCode.Text.Trim());


                    areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Updated Subgroupmaster", System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                }
                else
                {
                    Session["ErrorPosition"] = "Before Add()";
                    areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Before Inserting Into Subgroupmaster", System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

                    itemType.Add(connectionString, nextid, Group, txtName.Text.Trim(), txtAlias.Text.Trim(), Check, txtErpCode.Text.Trim());
                    areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Inserted Into Subgroupmaster", System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

                }

                // The popup closes only after a save; the script is written straight into the
                // response ahead of the rendered page.
                string strScript = "<SCRIPT language=javascript>window.close();</SCRIPT>";
                Response.Write(strScript);
            }
        }
        catch (OdbcException Ex)
        {
            // Database errors are logged and swallowed, so the popup stays open and the user sees
            // no error.
            exp.WriteToLog("AddNewItemType.aspx.cs:btnAdd_Click()", Ex.ToString());
        }
    }

    private void btnCancel_Click(object sender, System.EventArgs e)
    {
        string strScript = "<SCRIPT language=javascript>window.close();</SCRIPT>";
        Response.Write(strScript);
    }
}
