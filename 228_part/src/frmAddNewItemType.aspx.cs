/*
 * Adds or edits a sub-group record in a pop-up window, chosen by the Group and ID query values.
 * Page_Load reads both on every request and, on first load of an edit, fills name and alias from
 * the stored record. btnAdd_Click then either edits that record or inserts a new one under a fresh
 * id, wraps the change in before and after audit entries, and closes the window. Handlers are
 * hooked up in InitializeComponent, which OnInit runs.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Configuration;
using System.Data.Odbc;

public partial class frmAddNewItemType : System.Web.UI.Page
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
    /// <summary>
    /// Group and Id are reread from the query string on every request, so btnAdd_Click sees the
    /// same values the form was opened with.
    /// </summary>
    string Group;
    string Id;
    char Check;
    OdbcDataReader reader;

    Brands itemType = new Brands();
    Export exp = new Export();
    GenClass genObj = new GenClass();
    AreaTree areaObj = new AreaTree();

    /// <summary>
    /// With an empty or missing ID the form opens in add mode.
    /// </summary>
    private void Page_Load(object sender, System.EventArgs e)
    {
        Group = Request.QueryString["Group"];
        Id = Request.QueryString["ID"];

        connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];

        // Only the first load fills the boxes, so text the user typed survives the postback of the
        // Add button.
        if (!IsPostBack && !string.IsNullOrEmpty(Id))
        {
            reader = itemType.GetBrandName(connectionString, Group, Id);
            // The reader is closed in finally whether or not reading the fields succeeds.
            try
            {
                reader.Read();
                txtName.Text = reader.GetValue(reader.GetOrdinal("Name")).ToString();
                txtAlias.Text = reader.GetValue(reader.GetOrdinal("Alias")).ToString();
            }
            finally
            {
                reader.Close();
            }
        }
    }

    #region Web Form Designer generated code
    /// <summary>
    /// Attaches the click and load handlers during Init, before the page raises Load and the click
    /// events.
    /// </summary>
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
            connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];

            // Takes the next SUBGROUPMASTER id and passes it through FillZero with 15; only the
            // insert branch passes it on.
            string NewId = genObj.FillZero(genObj.GetNextID(connectionString, "SUBGROUPMASTER", "Id"), 15);

            // Both name and alias must be non-blank after trimming, otherwise nothing is saved and
            // the window stays open; the single & evaluates both sides, with the same result as &&
            // here.
            if (txtName.Text.Trim() != "" & txtAlias.Text.Trim() != "")
            {
                if (!string.IsNullOrEmpty(Id))
                {
                    Session["ErrorPosition"] = "Before Edit()";
                    areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"],
                        "Before Updating Subgroupmaster", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                    // The session flag is unboxed straight to bool and handed to Edit together
                    // with the name and alias as typed, while Add below gets them trimmed.
                    bool IsDiffImport = (bool)Session["flagIsDiffImport"];
                    itemType.Edit(connectionString, Group, Id, txtName.Text, txtAlias.Text, Check, IsDiffImport, txtErpCode.Text.Trim());
                    areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"],
                        "Updated Subgroupmaster", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                }
                else
                {
                    Session["ErrorPosition"] = "Before Add()";
                    areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"],
                        "Before Inserting Into Subgroupmaster", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                    itemType.Add(connectionString, NewId, Group, txtName.Text.Trim(), txtAlias.Text.Trim(), Check, txtErpCode.Text.Trim());
                    areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"],
                        "Inserted Into Subgroupmaster", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                }
                // The window closes only after the save and both audit entries succeed; an
                // OdbcException is logged and the window stays open.
                string strJs = "<SCRIPT language=javascript>window.close();</SCRIPT>";
                Response.Write(strJs);
            }
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("AddNewItemType.aspx.cs:btnAdd_Click()", ex.ToString());
        }
    }

    private void btnCancel_Click(object sender, System.EventArgs e)
    {
        string strJs = "<SCRIPT language=javascript>window.close();</SCRIPT>";
        Response.Write(strJs);

    }
}
