/*
 * Popup form that adds or edits one record through a Brands object, with the group and record id
 * read from the query string. On the first request with an ID, it loads that record's Name and
 * Alias through GetBrandName. Add checks that name and alias are filled, then calls Edit when an
 * ID was given or Add with a newly computed id. Each save is bracketed by audit entries and
 * followed by a script that closes the window, and Cancel writes the same script.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Configuration;


public class frmAddNewItemClass : System.Web.UI.Page
{
    protected Label lblMode;
    protected TextBox txtName;
    protected RequiredFieldValidator Requiredfieldvalidator1;
    protected TextBox txtAlias;
    protected RequiredFieldValidator Requiredfieldvalidator15;
    protected Label lblErpCode;
    protected TextBox txtErpCode;
    protected Button btnAdd;
    protected Button btnDelete;
    protected Button btnCancel;
    protected HtmlForm Form1;

    private string connectionString;
    Export exp = new Export();
    private string Group;
    private string Id;
    private char Check;
    private OdbcDataReader reader;
    AreaTree areaObj = new AreaTree();
    private GenClass genObj = new GenClass();
    Brands itemClass = new Brands();


    private void Page_Load(object sender, System.EventArgs e)
    {
        Group = Request.QueryString["Group"];
        Id = Request.QueryString["ID"];
        connectionString = ConfigurationSettings.AppSettings["ConnectionString"];

        // The fields are filled only on the first request, so values typed before a postback are
        // not overwritten.
        if (!IsPostBack && Id != "")
        {
            reader = itemClass.GetBrandName(connectionString, Group, Id);
            try
            {
                reader.Read();
                txtName.Text = reader.GetValue(reader.GetOrdinal("Name")).ToString();
                txtAlias.Text = reader.GetValue(reader.GetOrdinal("Alias")).ToString();
            }
            finally
            {
                // The finally block closes the reader even when a column lookup throws.
                reader.Close();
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

    private void btnCancel_Click(object sender, System.EventArgs e)
    {
        string str = "<SCRIPT language=javascript>window.close();</SCRIPT>";
        Response.Write(str);
    }

    private void btnAdd_Click(object sender, System.EventArgs e)
    {
        // ErrorLocation and ErrorPosition in session are updated at each stage to record how far
        // the handler got.
        HttpContext.Current.Session["ErrorLocation"] = "Error in AddNewItemClass.aspx.cs:In btnAdd_Click()"; HttpContext.Current.Session["ErrorPosition"] = "Before GetNextID()";
        try
        {

            connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            // The new id comes from GetNextID on SUBGROUPMASTER's Id, passed through FillZero with
            // 15. It is computed on every click, though only the add branch uses it.
            string ItemID = genObj.FillZero(genObj.GetNextID(connectionString, "SUBGROUPMASTER", "Id"), 15);
            // Both fields must be non-blank after trimming. If either is blank, neither Edit nor
            // Add is called and the window stays open.
            if ((txtName.Text.Trim() != "" & txtAlias.Text.Trim() != ""))
            {
                if (Id != "")//Edit
                {
                    HttpContext.Current.Session["ErrorPosition"] = "Before Edit()";
                    areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "before Updating Subgroupmaster", DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                    // Unboxing the session value throws if flagIsDiffImport was never set in this
                    // session.
                    bool flagIsDiffImport = (bool)Session["flagIsDiffImport"];
                    itemClass.Edit(connectionString, Group, Id, txtName.Text, txtAlias.Text, Check, flagIsDiffImport,txtErpCode.Text.Trim());
                    areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Updated Subgroupmaster", DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                }
                else//Add New
                {
                    HttpContext.Current.Session["ErrorPosition"] = "Before Add()";
                    areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Before Inserting Into Subgroupmaster", DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                    itemClass.Add(connectionString, ItemID, Group, txtName.Text.Trim(), txtAlias.Text.Trim(), Check,txtErpCode.Text.Trim());
                    areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Inserted Into Subgroupmaster", DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                }


                // This is reached only after Edit or Add returns, so the window closes only after
                // a save.
                string str = "<SCRIPT language=javascript>window.close();</SCRIPT>";

                Response.Write(str);

            }
        }
        catch (OdbcException odbcEx)
        {
            // Only ODBC errors are logged and swallowed here, and the window then stays open.
            // Other exception types leave the handler.
            exp.WriteToLog("AddNewItemClass.aspx.cs:btnAdd_Click()", odbcEx.ToString());
        }
    }
}
