/*
 * Reads the company name row from the SETTINGS table over ODBC on the first request, shows it in
 * lblName and stores it in Session["CompName"]. Session["ErrorPosition"] is updated after each
 * step, and ODBC errors are logged through Export. Page_Load runs because InitializeComponent,
 * called from OnInit, attaches it to Load.
 */
using System;
using System.Web.UI.WebControls;


//Added for use with Web.Config file
using System.Configuration;
using System.Data.OleDb;
using System.Web.UI;
using System.Data.Odbc;

public partial class Header1 : System.Web.UI.Page
{
    Export exp = new Export();
    private void Page_Load(object sender, EventArgs e)
    {
        // On postback the label keeps its view-state text, so the query runs once per page visit.
        if (Page.IsPostBack == false)
        {
            //Reading Name from Settings Table
            try
            {
                Session["ErrorLocation"] = "Header1 ASPX.CS, Page_Load Event";
                Session["ErrorPosition"] = "Before OdbcConnection";
                string ConnectionString = System.Configuration.ConfigurationSettings.AppSettings["connectionstring"];
                OdbcConnection cn1 = new OdbcConnection(ConnectionString);
                cn1.Open();
                Session["ErrorPosition"] = "After OdbcConnection";
                OdbcCommand cmd = new OdbcCommand();
                cmd.Connection = cn1;
                cmd.CommandText = "SELECT Name, Id FROM SETTINGS WHERE (Id = 'COMPANYNAME')";
                OdbcDataReader dr = cmd.ExecuteReader();
                Session["ErrorPosition"] = "After ExecuteReader";
                if (dr.Read())
                {
                    // With a NULL Name the label keeps its markup text, and that text is still
                    // copied into session.
                    if (dr["Name"] != System.DBNull.Value)
                    {
                        lblName.Text = dr["Name"].ToString();
                    }
                    Session["CompName"]= lblName.Text;
                    
                }
                dr.Close();
                cn1.Close();
                Session["ErrorPosition"] = "After Reading Data";
            }
            catch (OdbcException OdbcErr)
            {
                // Only OdbcException is caught here; any other exception propagates.
                exp.WriteToLog ("Header1 ASPX.CS, Page_Load Event", OdbcErr.ToString());
            }

        }
    }

    protected override void OnInit(EventArgs e)
    {
        InitializeComponent();
        base.OnInit(e);
    }

    private void InitializeComponent()
    {
        this.Load += new System.EventHandler(Page_Load);
    }
}
