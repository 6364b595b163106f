/*
 * Lets the user tick schemes from SCHEMEMASTER and shows the prScheme procedure's output for them
 * in dgScheme. The ticked ids are joined into a quoted list and passed with the login id to the
 * procedure. The returned DataSet is bound to the grid and also kept in session.
 */
using System;
using System.Configuration;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.Odbc;

public partial class SchemeMulti : System.Web.UI.Page
{
    GenClass cmGen = new GenClass();
    string strSchemeIds = "";

    Export exp = new Export();
    DataSet ds = new DataSet();
    OdbcCommand cm = new OdbcCommand();
    OdbcDataReader rdr;
    string strLoginId;
    OdbcConnection con;
    string[] strAreas;
    int i;
    protected void Page_Load(object sender, EventArgs e)
    {
        strLoginId = (string)Session["LoginId"];
        if (!IsPostBack)
        {
            // FillDropDown is given the table name with its order clause attached, so the list
            // comes back sorted by Name.
            chkMultiScheme.DataSource = cmGen.FillDropDown(ConfigurationSettings.AppSettings["ConnectionString"], "SCHEMEMASTER order by Name");
            chkMultiScheme.DataTextField = "Name";
            chkMultiScheme.DataValueField = "id";
            chkMultiScheme.DataBind();
            // Starts with no scheme ticked.
            chkMultiScheme.SelectedIndex = -1;
        }
    }

    private static string EscapeSql(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }

    protected void btnDisplay_Click(object sender, EventArgs e)
    {
        try
        {
            if (chkMultiScheme.SelectedIndex != -1)
            {
                strAreas = new string[chkMultiScheme.Items.Count];
                foreach (ListItem li in chkMultiScheme.Items)
                {
                    if (li.Selected)
                    {
                        // Each ticked id is followed by ','. With A and B ticked, the text becomes
                        // A','B','.
                        strSchemeIds = strSchemeIds + EscapeSql(li.Value) + "','";
                    }
                }
            }
            // If nothing is ticked, the method returns without running any query.
            if (strSchemeIds.Length == 0)
                return;
            // Trimming the last three characters turns A','B',' into A','B. The quotes around it
            // below then give EXEC prScheme 'A','B','login'.
            strSchemeIds = strSchemeIds.Substring(0, strSchemeIds.Length - 3);
            Session["ErrorLocation"] = "FactoryDispatchEntry ASPX.CS, btnDisplay_Click Event";
            Session["ErrorPosition"] = "Before OdbcConnection";
            OdbcConnection cnn1 = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);

            OdbcDataAdapter da1 = new OdbcDataAdapter("EXEC prScheme '" + strSchemeIds + "','" + EscapeSql(strLoginId) + "'", cnn1);

            // Fill opens and closes the connection itself.
            da1.Fill(ds);
            Session["ErrorPosition"] = "After Filling DataSet";
            Session["IndentReport"] = ds;
            Session["ColNo"] = ds.Tables[0].Columns.Count;

            dgScheme.DataSource = ds;
            dgScheme.DataBind();
            Session["ErrorPosition"] = "After Binding DataGrid";
        }

        catch (OdbcException ex)
        {
            // Only ODBC errors are caught; they are logged and the grid is left unchanged.
            exp.WriteToLog("FactoryDispatchEntry ASPX.CS, btnDisplay_Click Event", ex.ToString());
        }
    }
    protected void btnExcel_Click(object sender, EventArgs e)
    {

    }
}
