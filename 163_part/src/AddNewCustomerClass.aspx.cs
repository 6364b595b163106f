/*
 * Web Forms code-behind for a popup that adds or edits a customer class record. Page_Load reads
 * Group and ID from the query string and, on the first request with a non-empty ID, fills the name
 * and alias boxes from the reader that customerClass returns. btnAdd_Click then edits that record,
 * or adds a new one under a freshly generated zero-padded ID, writing audit entries before and
 * after the change. On success it emits script that clicks a button on the opener window and
 * closes this popup.
 */
using System;
using System.Data;
using System.Web;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using System.Configuration;

/// <summary>
/// Page for adding or editing a customer class.
/// </summary>
public partial  class frmAddNewCustomerClass : System.Web.UI.Page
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

    private string connectionString;
    /// <summary>
    /// Filled from the query string on every request, postbacks included, because a new page object
    /// is built for each request.
    /// </summary>
    private string Group,Id;
    private char Check;
    private Export exp= new Export();
    private GenClass genObj = new GenClass();
    private AreaTree areaObj=new AreaTree();
    private Brands customerClass=new Brands();
    
    /// <summary>
    /// Opened in Page_Load and closed there in a finally block, so it never outlives that request.
    /// </summary>
    private OdbcDataReader reader;

    #region PROPERTIES FOR MASTER PAGES
    protected System.Web.Profile.DefaultProfile Profile
    {
        get
        {
            return this.Context.Profile as System.Web.Profile.DefaultProfile;
        }
    }

    protected ASP.global_asax ApplicationInstance
    {
        get
        {
            return this.Context.ApplicationInstance as ASP.global_asax;
        }
    }
    #endregion

private void Page_Load(object sender, System.EventArgs e)
{
       Group = Request.QueryString["Group"];
       Id = Request.QueryString["ID"];
       connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
 
        // Loading only when not a postback keeps the database values from overwriting what the
        // user typed before pressing Add.
        if(IsPostBack==false && Id!="")
		{
            reader = customerClass.GetBrandName(connectionString, Group, Id);
			try
			{
			reader.Read();
			txtName.Text = reader.GetValue(reader.GetOrdinal("Name")).ToString();
			txtAlias.Text = reader.GetValue(reader.GetOrdinal("Alias")).ToString();
			}
			finally
			{
				// Closing in finally releases the reader even if a column lookup or Read throws.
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
		this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
		this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
		this.Load += new System.EventHandler(this.Page_Load);
	}
	#endregion

    private void btnAdd_Click(object sender, System.EventArgs e)
    {

        // The current step is kept in session, so after a failure the last stored position shows
        // how far the handler got.
        Session["ErrorLocation"] = "Error in AddNewCustomerClass.aspx.cs:In btnAdd_Click()";
        Session["ErrorPosition"] = "Before GetNextID()";

        try
        {
            connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            // The new ID is taken from the Id column of SUBGROUPMASTER and padded by FillZero to
            // width 15; it is computed on edits too but used only by Add.
            string Id1 = genObj.FillZero(genObj.GetNextID(connectionString, "SUBGROUPMASTER", "Id"), 15);
                // Both boxes must be non-blank after trimming; otherwise nothing is saved, no
                // script is written and the popup stays open.
                if (txtName.Text.Trim() != "" & txtAlias.Text.Trim() != "")
                {

                    if (Id != "")
                    {
                        Session["ErrorPosition"] = "Before Edit()";
                        // Audit timestamps use local time in month/day/year 24-hour format.
                        areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Before Updating Subgroupmaster", (DateTime.Now).ToString("MM/dd/yyyy HH:mm:ss"));
                        // The unboxing cast needs a bool stored under flagIsDiffImport in session.
                        bool flagIsDiffImport1 = (bool)Session["flagIsDiffImport"];
                        customerClass.Edit(connectionString, Group, Id, txtName.Text, txtAlias.Text, Check, flagIsDiffImport1,txtErpCode.Text.Trim());
                        areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Updated Subgroupmaster", (DateTime.Now).ToString("MM/dd/yyyy HH:mm:ss"));
                    }
                    else
                    {
                         Session["ErrorPosition"] = "Before Add()";
                         areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Before Inserting Into Subgroupmaster", (DateTime.Now).ToString("MM/dd/yyyy HH:mm:ss"));
                        customerClass.Add(connectionString, Id1, Group, txtName.Text.Trim(), txtAlias.Text.Trim(), Check, txtErpCode.Text.Trim());
                        areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Inserted Into Subgroupmaster", (DateTime.Now).ToString("MM/dd/yyyy HH:mm:ss"));
                    }
                    // Clicking btnSelectedRecord lets the opener react to the saved change before
                    // the second script closes this window.
                    Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('btnSelectedRecord').click(); }</script>");
                    Response.Write("<script language='javascript' type='text/javascript'> { self.window.close(); }</script>");
                }
            
        }
        catch(OdbcException oErr)
        {
                // Only ODBC failures are caught and logged; the popup then stays open with no
                // message to the user.
                exp.WriteToLog("AddNewCustomerClass.aspx.cs:btnAdd_Click()", oErr.ToString());
        }
    }
    private void btnCancel_Click(object sender, System.EventArgs e)
    {
        // Cancel closes the window without saving anything.
        string strScript = "<SCRIPT language=javascript>window.close();</SCRIPT>";
        Response.Write(strScript);
    }
    private void btnDelete_Click(object sender, System.EventArgs e)
    {
    }
}
