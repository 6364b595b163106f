/*
 * A popup page that adds or edits a name, alias and ERP code for a group given in the query
 * string, through the Brands object. Page_Load fills in the existing Name and Alias when an ID is
 * passed. btnAdd_Click calls Edit for a non-empty Id, or otherwise calls Add with a newly computed
 * id, and writes audit entries before and after the change. Closing the window by script ends both
 * the save and the cancel paths.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

public class frmAddNewItemSize : System.Web.UI.Page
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
    private string Group;
    private string Id;
    private char Check;

    Brands itemSize = new Brands();
    GenClass genObj = new GenClass();
    OdbcDataReader reader;
    Export exp = new Export();
    AreaTree areaObj = new AreaTree();

    #region " Page Load "

    private void Page_Load(object sender, System.EventArgs e)
    {
        // Group and Id are read from the query string on every request, because fields of a new
        // page instance start empty.
        Group = Request.QueryString["Group"];
        Id = Request.QueryString["ID"];
        connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
        // Loads only on the first request, so values the user typed survive postbacks.
        if (!IsPostBack && !string.IsNullOrEmpty(Id))
        {
            reader = itemSize.GetBrandName(connectionString, Group, Id);
            try
            {
                // Only the first row is used; finally closes the reader even if a column lookup
                // throws.
                if (reader.Read())
                {
                    txtName.Text = reader.GetValue(reader.GetOrdinal("Name")).ToString();
                    txtAlias.Text = reader.GetValue(reader.GetOrdinal("Alias")).ToString();
                }
            }
            finally
            {
                reader.Close();
            }
        }
    }

    #endregion

    #region " Page Initilisation "
    override protected void OnInit(EventArgs e)
    {
        // Handlers are attached before base.OnInit runs, so Page_Load is hooked up through the
        // Load event here.
        InitializeComponent();
        base.OnInit(e);
    }
    private void InitializeComponent()
    {
        btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
        btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
        this.Load += new System.EventHandler(this.Page_Load);
    }
    #endregion

    #region " Add / Edit Sub Group Master "
    private void btnAdd_Click(object sender, System.EventArgs e)
    {
        Session["ErrorLocation"] = "Error in AddNewItemSize.aspx.cs:In btnAdd_Click()";
        Session["ErrorPosition"] = "Before GetNextID()";
        try
        {
            connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
            // The new id is taken from SUBGROUPMASTER's Id column and passed through FillZero with
            // 15, and it is used only by Add.
            string Id1 = genObj.FillZero(genObj.GetNextID(connectionString, "SUBGROUPMASTER", "Id"), 15);
            // The non-short-circuit & evaluates both checks; if either field is blank, nothing is
            // saved and the window stays open with no message.
            if (txtName.Text.Trim() != "" & txtAlias.Text.Trim() != "")
            {
                // Id is the raw query value, so only an exact empty string leads to Add.
                if (Id != "")
                {
                    Session["ErrorPosition"] = "Before Edit()";
                    areaObj.AddToAuditLog(connectionString, Session.SessionID, (string)Session["UserId"], "before Updating Subgroupmaster", System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                    // The unboxing throws if Session["flagIsDiffImport"] does not hold a Boolean,
                    // and only OdbcException is caught below.
                    Boolean flagIsDiffImport = (Boolean)Session["flagIsDiffImport"];
                    itemSize.Edit(connectionString, Group, Id, txtName.Text, txtAlias.Text, Check, flagIsDiffImport,txtErpCode.Text.Trim());
                    areaObj.AddToAuditLog(connectionString, Session.SessionID, (string)Session["UserId"], "Updated Subgroupmaster", System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                }
                else
                {
                    Session["ErrorPosition"] = "Before Add()";
                    areaObj.AddToAuditLog(connectionString, Session.SessionID, (string)Session["UserId"], "Before Inserting Into Subgroupmaster", System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                    itemSize.Add(connectionString, Id1, Group, txtName.Text.Trim(), txtAlias.Text.Trim(), Check,txtErpCode.Text.Trim());
                    areaObj.AddToAuditLog(connectionString, Session.SessionID, (string)Session["UserId"], "Inserted Into Subgroupmaster", System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                }
                string myStringWebResource = "<SCRIPT language=javascript>window.close();</SCRIPT>";
                Response.Write(myStringWebResource);
            }
        }
        catch (OdbcException ex)
        {
            // Only ODBC errors are logged; the window then stays open.
            exp.WriteToLog("AddNewItemSize.aspx.cs:btnAdd_Click()", ex.ToString());
        }
    }
    #endregion

    #region " Cancel "

    private void btnCancel_Click(object sender, System.EventArgs e)
    {
        // Closes the popup without saving.
        string myStringWebResource = "<SCRIPT language=javascript>window.close();</SCRIPT>";
        Response.Write(myStringWebResource);
    }
    #endregion

}
