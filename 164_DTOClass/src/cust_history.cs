/*
 * Exposes ASMX web methods; GetCust_name returns, sorted by Party, the party names that start with
 * a given prefix among customers visible to the session's login.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.Services;

[WebService(Namespace = "http://tempuri.org/")]
[WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
public class cust_history : System.Web.Services.WebService
{
    public cust_history () {
    }

    [WebMethod]
    public string HelloWorld()
    {
        return "Hello World";
    }

    /// <summary>
    /// EnableSession is needed to read LoginId from the session; a missing login is sent as an
    /// empty string.
    /// </summary>
    [WebMethod(EnableSession=true)]
    public string[] GetCust_name(string prefixText)
    {
        string connectionString = ConfigurationSettings.AppSettings["SqlConnectionString"];
        string trdChannelid = (string)Session["LoginId"];
        string sql = "select PCustomer.Party from PCustomer where CustomerId in (select distinct CustomerId from fnGetCustomersOnly(@loginId)) and PCustomer.Party like @prefixText order by Party";
        SqlConnection myconn = new SqlConnection(connectionString.Trim());
        SqlDataAdapter dscmd = new SqlDataAdapter(sql.Trim(), myconn);
        dscmd.SelectCommand.Parameters.Add("@loginId", SqlDbType.VarChar).Value = trdChannelid ?? "";
        // The appended % makes LIKE a prefix match, so "Ab" matches "Abc"; a % or _ inside
        // prefixText also acts as a wildcard.
        dscmd.SelectCommand.Parameters.Add("@prefixText", SqlDbType.VarChar, 50).Value = prefixText + "%";
        DataTable dt = new DataTable();
        dscmd.Fill(dt);
        // Sized to the row count, so no match gives an empty array rather than null.
        string[] msg = new string[dt.Rows.Count];
        int i = 0;
        foreach (DataRow dr in dt.Rows)
        {
            msg.SetValue(dr["Party"].ToString(), i);
            i++;
        }
        return msg;
    }
    
}
