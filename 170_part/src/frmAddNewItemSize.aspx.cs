/*
 * Add or edit popup for one SUBGROUPMASTER record of a group, chosen by the Group and ID
 * query-string values. On first load with an ID it fills the name and alias boxes from
 * GetBrandName. Save either edits that record or inserts one under the Id from GetNextID, writes
 * audit entries before and after the change, and closes the window through a written script.
 * Cancel only closes the window.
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
using BrameTro;
using System.Data.Odbc;

public partial class frmAddNewItemSize : System.Web.UI.Page
{
    Brands itemSize = new Brands();
    GenClass genObj = new GenClass();
    Export exp = new Export();
    AreaTree areaObj = new AreaTree();

    string connectionString;
    string Group;
    string Id;
    char Check;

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

    OdbcDataReader reader;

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

    /// <summary>
    /// Group and Id are read again from the query string on every request, postbacks included,
    /// because fields don't survive between requests and btnAdd_Click needs them.
    /// </summary>
    private void Page_Load(object sender, System.EventArgs e)
    {
        //Get parameters from querystring
        Group = Request.QueryString["Group"];
        Id = Request.QueryString["ID"];

        //Get connectionstring and open connection to database
        connectionString = ConfigurationSettings.AppSettings["ConnectionString"];

        // Prefilling only on the first request keeps a postback from overwriting what the user
        // typed; without an ID, which is insert mode, the boxes start empty.
        if (!IsPostBack && !string.IsNullOrEmpty(Id))//Checks whether this is the first time the form is opened
        {
            ////Call GetBrandName in Brands.cs
            reader = itemSize.GetBrandName(connectionString, Group, Id);
            // When no row matches, the boxes stay empty.
            try
            {
                if (reader.Read())
                {
                    txtName.Text = reader.GetValue(reader.GetOrdinal("Name")).ToString();
                    txtAlias.Text = reader.GetValue(reader.GetOrdinal("Alias")).ToString();
                }
            }
            finally
            {
                // The finally closes the reader even when a column lookup throws, for example when
                // Name or Alias is missing from the result.
                reader.Close();
            }
        }

    }

    private void btnAdd_Click(object sender, System.EventArgs e)
    {
        // ErrorLocation and ErrorPosition record in session how far the click got, and they are
        // updated before each step that can fail.
        Session["ErrorLocation"] = "Error in AddNewItemSize.aspx.cs:In btnAdd_Click()";
        Session["ErrorPosition"] = "Before GetNextID()";

        try
        {
            connectionString = ConfigurationSettings.AppSettings["ConnectionString"];

            // The padded Id is fetched before the branch, so it is computed on edits as well, but
            // only Add uses it.
            string nextId = genObj.FillZero(genObj.GetNextID(connectionString, "SUBGROUPMASTER", "Id"), 15);
            string strScript;

            // Name and alias must both be non-blank after trimming. If either is blank, nothing is
            // saved, no script is written and the popup stays open. The single & evaluates both
            // sides but gives the same result as &&.
            if (txtName.Text.Trim() != "" & txtAlias.Text.Trim() != "")
            {
                if (Id != "")
                {
                    Session["ErrorPosition"] = "Before Edit()";
                    areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "before Updating Subgroupmaster", System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                    // The unboxing cast needs a bool stored under flagIsDiffImport; a missing
                    // entry throws an exception that the OdbcException handler below doesn't
                    // catch.
                    bool my = (bool)Session["flagIsDiffImport"];
                    // Edit gets the untrimmed name and alias, while Add below gets trimmed values.
                    itemSize.Edit(connectionString, Group, Id, txtName.Text, txtAlias.Text, Check, my, txtErpCode.Text.Trim());
                    areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Updated Subgroupmaster", System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                }
                else
                {
                    Session["ErrorPosition"] = "Before Add()";
                    areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Before Inserting Into Subgroupmaster", System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                    itemSize.Add(connectionString, nextId, Group, txtName.Text.Trim(), txtAlias.Text.Trim(), Check,txtErpCode.Text.Trim());
                    areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Inserted Into Subgroupmaster", System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                }

                // Reached only after a save that didn't throw; an OdbcException skips to the
                // catch, so the window stays open and the error is only logged.
                strScript = "<SCRIPT language=javascript>window.close();</SCRIPT>";
                Response.Write(strScript);
            }
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("AddNewItemSize.aspx.cs:btnAdd_Click()", ex.ToString());
        }


    }

    private void btnCancel_Click(object sender, System.EventArgs e)
    {
        //To close the form

        string strScript = "<SCRIPT language=javascript>window.close();</SCRIPT>";
        Response.Write(strScript);

    }
}
