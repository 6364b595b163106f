/*
 * Shows the company name from the SETTINGS table in a header label, read over ODBC, while
 * Session["ErrorLocation"] and Session["ErrorPosition"] record the progress through the steps.
 */
using System;
using System.Configuration;
using System.Data.Odbc;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

public partial class Header12 : System.Web.UI.Page
{
    private void Page_Load(object sender, EventArgs e)
    {
        Export objExp = new Export();
        string strConnectionString = ConfigurationSettings.AppSettings["connectionstring"];
        try
        {
            Session["ErrorLocation"] = "Header12 ASPX.CS, Page_Load Event";
            Session["ErrorPosition"] = "Before OdbcConnection";
            using (OdbcConnection myConnection = new OdbcConnection(strConnectionString))
            {
                myConnection.Open();
                Session["ErrorPosition"] = "After OdbcConnection";
                OdbcCommand myCommand = new OdbcCommand();
                myCommand.Connection = myConnection;
                myCommand.CommandText = "SELECT Name, Id FROM  SETTINGS WHERE (Id = 'COMPANYNAME')";
                using (OdbcDataReader drrCompanyName = myCommand.ExecuteReader())
                {
                    Session["ErrorPosition"] = "After ExecuteReader";
                    // Only the first matching row is used; a null or missing name leaves the label
                    // unchanged.
                    if (drrCompanyName.Read())
                    {
                        if (drrCompanyName["Name"] != System.DBNull.Value)
                        {
                            lblName.Text = HttpUtility.HtmlEncode(drrCompanyName["Name"].ToString());
                        }
                    }
                }
            }
            Session["ErrorPosition"] = "After Reading DataReader";
        }
        catch (OdbcException strDBError)
        {
            // Only ODBC errors are caught and logged; other exceptions propagate.
            objExp.WriteToLog("Header12 ASPX.CS, Page_Load Event", strDBError.ToString());
        }
    }

    /// <summary>
    /// Attaches Page_Load to the Load event before base initialisation runs.
    /// </summary>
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
