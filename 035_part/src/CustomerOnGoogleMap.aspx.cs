/*
 * On first load, reads every row of CustomerOnGoogleMap through GenClass.ExecuteSQL and serializes
 * the table with Json.NET into MyCustomStringProp, a public string the page markup can read. On
 * postback no query runs, so the property stays null for that request.
 */
using Newtonsoft.Json;
using System;
using System.Configuration;
using System.Data;
using System.Data.Odbc;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.Configuration;


public partial class CustomerOnGoogleMap : System.Web.UI.Page
{

    private DataTable dtCustOnMap = new DataTable();
    GenClass genObj = new GenClass();
    Export exp = new Export();
    string strQuery = string.Empty;
    string strConn = string.Empty;
    /// <summary>
    /// Holds the JSON text of the query result, or null when nothing was loaded.
    /// </summary>
    public string MyCustomStringProp { get; set; }

    protected void Page_Load(object sender, EventArgs e)
    {

        strConn = ConfigurationSettings.AppSettings["connectionstring"];

        if (!this.Page.IsPostBack)
        {
            strQuery = "Select * from CustomerOnGoogleMap";

            DataSet myDS = genObj.ExecuteSQL(strConn, strQuery);
            // A result with zero rows skips serialization, so the property stays null rather than
            // holding an empty JSON array.
            if (myDS != null && myDS.Tables[0].Rows.Count > 0)
            {
                dtCustOnMap = myDS.Tables[0];
                DataTableToJSONWithJSONNet(dtCustOnMap);
            }
        }
    }

    public void DataTableToJSONWithJSONNet(DataTable table)
    {
        string JSONString = string.Empty;
        // Json.NET writes a DataTable as a JSON array with one object per row, keyed by column
        // name.
        JSONString = JsonConvert.SerializeObject(table);

        // Set property.
        this.MyCustomStringProp = JSONString;

    }

}
