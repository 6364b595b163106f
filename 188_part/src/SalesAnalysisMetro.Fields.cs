using System;
using System.Data.Odbc;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data;  


public partial class SalesAnalysisMetro : System.Web.UI.Page
{
    string areaViewId = "";
    string strSelDivision = "";
    string strSelUserArea = "";
    string strSelUserDivision = "";
    DataSet ds = new DataSet();
    DataTable dtUserCust = new DataTable();
    DataTable dtUserDiv = new DataTable();
    GenClass genObj = new GenClass();
    DataTable dt = new DataTable();
    Report Move = new Report();
    AreaTree areaObj = new AreaTree();
    
    
    
    DataTable dataTable = new DataTable();
    DataTable newDataTable = new DataTable();
    
    DataTable dtItem = new DataTable();
    DataTable dtCustArea = new DataTable();
    DataTable dtDistArea = new DataTable();
    DataTable dtAreaLevel = new DataTable();
    DataTable dtUsermst = new DataTable();
    DataTable dtCustomermst = new DataTable();
    DataTable dtDefaultDist = new DataTable();
    DataTable dtFirmName = new DataTable();
    DataTable dtArea = new DataTable();
    DataTable dtCity = new DataTable();
    DataTable dtDistrict = new DataTable();
    DataTable dtCountry = new DataTable();
    DataTable dtState = new DataTable();
    DataTable dtSubzone = new DataTable();
    DataTable dtZone = new DataTable();
    DataTable dtManager = new DataTable();
    GenClass insertStamp = new GenClass();
    string tempRowGroup = "";
    string tempColGroup = "";
    string tempRowGroup1 = "";
    string tempColGroup1 = "";
    Export exp = new Export();
    string isContain = "";
    string errorMsg = "";
    GenClass objGen = new GenClass();

    Report rpt = new Report();

    

    void RemoveUnwantedCharacter(DataSet ds)
    {
        Colno = ds.Tables[0].Columns.Count;
        rowNo = ds.Tables[0].Rows.Count;
        string temp = "";
        for (int j = 0; j < Colno; j++)
        {
            if (con.State == System.Data.ConnectionState.Closed)
                con.Open();
            temp = ds.Tables[0].Columns[j].ColumnName.ToString();
            int firstIndex = 0;
            int lastIndex = 0;
            OdbcCommand cmmd = new OdbcCommand("select controlname from Reportcontrolmaster where controlid=?", con);
            cmmd.Parameters.AddWithValue("@controlid", temp);

            string b = (string)cmmd.ExecuteScalar();

            if (b != null)
                ds.Tables[0].Columns[j].ColumnName = b;

            if (temp.StartsWith("{"))
            {
                string Keyword = "";
                firstIndex = temp.IndexOf("}");
                lastIndex = temp.IndexOf("{");
                Keyword = temp.Substring(lastIndex, (firstIndex + 1) - lastIndex);
                temp = temp.Replace(Keyword, "");
                ds.Tables[0].Columns[j].ColumnName = temp;
            }
            if (temp.IndexOf(":{") > 0 && temp.LastIndexOf(":") == 0)
            {
                firstIndex = temp.IndexOf(":");
                string keyWrd = temp.Substring(firstIndex + 1);
                temp = keyWrd;
                keyWrd = temp.Replace(temp.Substring(temp.IndexOf(":{") + 1, 4), "");
                temp = keyWrd;
                ds.Tables[0].Columns[j].ColumnName = keyWrd;
            }
            else if (temp.IndexOf(":{") >= 0)
            {
                string Keyword = "";
                while (temp.IndexOf(":{") >= 0)
                {
                    firstIndex = temp.IndexOf("}");
                    lastIndex = temp.IndexOf(":{");
                    Keyword = temp.Substring(lastIndex, (firstIndex + 1) - lastIndex);
                    temp = temp.Replace(Keyword, "-");
                    if (temp.IndexOf("-") == 0)
                    {
                        firstIndex = temp.IndexOf("-");
                        Keyword = temp.Substring(firstIndex + 1);
                        temp = Keyword;
                    }
                }

                while (temp.IndexOf(":") >= 0)
                {
                    Keyword = temp.Substring(temp.IndexOf(":"), 1);
                    Keyword = temp.Replace(Keyword, "");
                    temp = Keyword;
                }
                ds.Tables[0].Columns[j].ColumnName = temp;
            }
            else if (temp.IndexOf(":") >= 0)
            {
                string Keyword = "";
                while (temp.IndexOf(":") >= 0)
                {
                    Keyword = temp.Substring(temp.IndexOf(":"), 1);
                    Keyword = temp.Replace(Keyword, "-");
                    temp = Keyword;
                }

                if (temp.IndexOf("-") == 0)
                {
                    firstIndex = temp.IndexOf("-");
                    Keyword = temp.Substring(firstIndex + 1);
                    temp = Keyword;
                }
                ds.Tables[0].Columns[j].ColumnName = Keyword;
            }
        }

        Session["ErrorPosition"] = "Before AcceptChanges()";
        ds.Tables[0].AcceptChanges();
    }      
}
