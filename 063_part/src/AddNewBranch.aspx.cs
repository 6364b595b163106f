/*
 * Shows a pop-up form for creating or editing a SUBGROUPMASTER entry with a name and alias. On
 * first load with an ID in the query string, it reads that entry's name and alias for the given
 * Group into the text boxes. Saving updates the entry when an ID was given and otherwise inserts
 * one under a newly generated ID. Two audit-log entries surround each write, and a successful save
 * closes the browser window.
 */
using System;
using System.Configuration;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Data.Odbc;

public partial class frmAddNewBranch : System.Web.UI.Page
{
    Export exp = new Export();
    GenClass genObj = new GenClass();
    AreaTree areaObj = new AreaTree();

    string connectionString;
    string Group, Id;
    OdbcDataReader reader;
    char Check;
    Brands branch = new Brands();

    private void Page_Load(object sender, EventArgs e)
    {
        // Group and Id are read again on every request, postbacks included, because page fields do
        // not survive between requests and the click handlers rely on them.
        Group = Request.QueryString["Group"];
        Id = Request.QueryString["ID"];

        connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
        // Only on first load, so on a postback the user's typed values are not replaced by the
        // stored ones.
        if (!IsPostBack)
        {
            if (!string.IsNullOrEmpty(Id))
            {
                reader = branch.GetBrandName(connectionString, Group, Id);
                try
                {
                    // When no row matches, the text boxes stay empty.
                    if (reader.Read())
                    {
                        txtName.Text = reader.GetValue(reader.GetOrdinal("Name")).ToString();
                        txtAlias.Text = reader.GetValue(reader.GetOrdinal("Alias")).ToString();
                    }
                }
                finally
                {
                    // Runs even if a column lookup throws, so the reader is always closed.
                    reader.Close();
                }

            }
        }

    }

    protected override void OnInit(EventArgs e)
    {
        // Handlers are wired before base.OnInit so that Page_Load is attached before the Load
        // event fires.
        InitializeComponent();
        base.OnInit(e);
    }

    private void InitializeComponent()
    {
        btnAdd.Click += new EventHandler(btnAdd_Click);
        btnDelete.Click += new EventHandler(btnDelete_Click);
        btnCancel.Click += new EventHandler(btnCancel_Click);
        this.Load += new EventHandler(Page_Load);
    }

    private void btnAdd_Click(object sender, EventArgs e)
    {
        // These session values record how far the handler got, and later steps overwrite
        // ErrorPosition.
        Session["ErrorLocation"] = "Error in AddNewBranch.aspx.cs:In btnAdd_Click()";
        Session["ErrorPosition"] = "Before GetNextID()";
        try
        {
            connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
            // Takes the next ID from the Id column of SUBGROUPMASTER and passes it through
            // FillZero with width 15.
            string  NextId = genObj.FillZero(genObj.GetNextID(connectionString,"SUBGROUPMASTER","Id"),15);

            // Both name and alias must be non-blank after trimming, otherwise nothing is saved and
            // the window stays open.
            if (txtName.Text.Trim() != "" & txtAlias.Text.Trim() != "")
            {
                if (Id != "")
                {
                    Session["ErrorPosition"] = "Before Edit()";
                    areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Before Updating Subgroupmaster", System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                    // Requires a bool stored in session under flagIsDiffImport.
                    bool flagIsDiffImport = (bool)Session["flagIsDiffImport"];
                    branch.Edit(connectionString, Group, Id, txtName.Text, txtAlias.Text, Check, flagIsDiffImport, txtErpCode.Text.Trim());
                    areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Updated Subgroupmaster", System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                }
                else
                {
                    Session["ErrorPosition"] = "Before Add()";
                    areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Before Inserting Into Subgroupmaster", System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                    branch.Add(connectionString, NextId, Group, txtName.Text.Trim(), txtAlias.Text.Trim(), Check, txtErpCode.Text.Trim());
                    areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Inserted Into Subgroupmaster", System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                }
                string CloseWindowScript = "<SCRIPT language=javascript>window.close();</SCRIPT>";
                Response.Write(CloseWindowScript);
            }
        }
        catch (OdbcException ex)
        {
            // Only ODBC failures are caught; they are logged and the window stays open.
            exp.WriteToLog("AddNewBranch.aspx.cs:btnAdd_Click()", ex.ToString());
        }
        
    }

    private void btnCancel_Click(object sender, EventArgs e)
    {
        // Closes the pop-up without saving anything.
        string CloseWindowScript = "<SCRIPT language=javascript>window.close();</SCRIPT>";
        Response.Write(CloseWindowScript);
    }
    private void btnDelete_Click(object sender, EventArgs e)
    {

    }
}
