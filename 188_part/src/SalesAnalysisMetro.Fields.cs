/*
 * Holds the page's fields (selection strings, data tables and helper objects) and a routine that
 * rewrites the column names of the first table of a result DataSet. Each column name is first
 * looked up in Reportcontrolmaster to get a caption. It is then cleaned of brace tokens and
 * colons. The shared connection con is opened on demand and left open afterwards.
 */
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

    

    /// <summary>
    /// Works on ds.Tables[0] only and sets the fields Colno and rowNo as a side effect. The local
    /// columnName keeps the raw name, so any cleanup branch that renames the column overwrites the
    /// caption looked up from Reportcontrolmaster.
    /// </summary>
    void RemoveUnwantedCharacter(DataSet ds)
    {
        Colno = ds.Tables[0].Columns.Count;
        rowNo = ds.Tables[0].Rows.Count;
        string columnName = "";
        for (int j = 0; j < Colno; j++)
        {
            // Checked on every column, so a connection closed elsewhere is reopened before the
            // lookup.
            if (con.State == System.Data.ConnectionState.Closed)
                con.Open();
            columnName = ds.Tables[0].Columns[j].ColumnName.ToString();
            int firstIndex = 0;
            int lastIndex = 0;
            // The raw column name is the positional parameter for controlid, and the first
            // controlname found becomes the caption.
            OdbcCommand cmmd = new OdbcCommand("select controlname from Reportcontrolmaster where controlid=?", con);
            cmmd.Parameters.AddWithValue("@controlid", columnName);

            string b = (string)cmmd.ExecuteScalar();

            // ExecuteScalar returns null when no row matches; in that case the column keeps its
            // raw name until the branches below.
            if (b != null)
                ds.Tables[0].Columns[j].ColumnName = b;

            // Removes a leading brace token. For example, "{SUM}Qty" gives Keyword "{SUM}" and the
            // name "Qty"; Replace strips every occurrence of that token.
            if (columnName.StartsWith("{"))
            {
                string Keyword = "";
                firstIndex = columnName.IndexOf("}");
                lastIndex = columnName.IndexOf("{");
                Keyword = columnName.Substring(lastIndex, (firstIndex + 1) - lastIndex);
                columnName = columnName.Replace(Keyword, "");
                ds.Tables[0].Columns[j].ColumnName = columnName;
            }
            if (columnName.IndexOf(":{") > 0 && columnName.LastIndexOf(":") == 0)
            {
                firstIndex = columnName.IndexOf(":");
                string keyWrd = columnName.Substring(firstIndex + 1);
                columnName = keyWrd;
                keyWrd = columnName.Replace(columnName.Substring(columnName.IndexOf(":{") + 1, 4), "");
                columnName = keyWrd;
                ds.Tables[0].Columns[j].ColumnName = keyWrd;
            }
            else if (columnName.IndexOf(":{") >= 0)
            {
                string Keyword = "";
                // Each pass replaces a ":{...}" token with "-". For example, "Region:{A}Sales"
                // becomes "Region-Sales". If a token is at the very start, the resulting leading
                // "-" is dropped.
                while (columnName.IndexOf(":{") >= 0)
                {
                    firstIndex = columnName.IndexOf("}");
                    lastIndex = columnName.IndexOf(":{");
                    Keyword = columnName.Substring(lastIndex, (firstIndex + 1) - lastIndex);
                    columnName = columnName.Replace(Keyword, "-");
                    if (columnName.IndexOf("-") == 0)
                    {
                        firstIndex = columnName.IndexOf("-");
                        Keyword = columnName.Substring(firstIndex + 1);
                        columnName = Keyword;
                    }
                }

                // Drops any colons left over after the brace tokens are gone.
                while (columnName.IndexOf(":") >= 0)
                {
                    Keyword = columnName.Substring(columnName.IndexOf(":"), 1);
                    Keyword = columnName.Replace(Keyword, "");
                    columnName = Keyword;
                }
                ds.Tables[0].Columns[j].ColumnName = columnName;
            }
            else if (columnName.IndexOf(":") >= 0)
            {
                string Keyword = "";
                // Replace converts all colons in one pass, so "Zone:North" becomes "Zone-North"
                // and the loop ends after a single iteration.
                while (columnName.IndexOf(":") >= 0)
                {
                    Keyword = columnName.Substring(columnName.IndexOf(":"), 1);
                    Keyword = columnName.Replace(Keyword, "-");
                    columnName = Keyword;
                }

                // A leading colon would leave a leading "-", which is cut off here.
                if (columnName.IndexOf("-") == 0)
                {
                    firstIndex = columnName.IndexOf("-");
                    Keyword = columnName.Substring(firstIndex + 1);
                    columnName = Keyword;
                }
                // Keyword holds the same text as columnName on both paths above.
                ds.Tables[0].Columns[j].ColumnName = Keyword;
            }
        }

        // Records a position marker in the session before AcceptChanges runs on the table.
        Session["ErrorPosition"] = "Before AcceptChanges()";
        ds.Tables[0].AcceptChanges();
    }      
}
