/*
 * Turns the column names of the first table in a DataSet into display headers, then commits the
 * change. For each column it opens the shared ODBC connection con if it is closed. It looks up the
 * original name in Reportcontrolmaster and applies any controlname it finds. It then rewrites
 * names that carry brace or colon markers. Each rewrite starts from the original name, so it
 * replaces a name taken from the lookup. Colno, refreshed here from the table, bounds the loop,
 * and rowNo is refreshed too.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;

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
    String tempRowGroup = "", tempColGroup = "", tempRowGroup1 = "", tempColGroup1 = "";

    Export exp = new Export();
    string isContain = "";
    string errorMsg = "";
    GenClass objGen = new GenClass();
    Report rpt = new Report();

    private void RemoveUnwantedCharacter(DataSet ds)
    {
        Colno = ds.Tables[0].Columns.Count;
        rowNo = ds.Tables[0].Rows.Count;


        string columnName = "";

        for (int cntCo = 0; cntCo < Colno; cntCo++)
        {
            #region "UnwantedChar"
            // The connection is opened inside the loop only when closed, so all the lookups reuse
            // one open connection.
            if (con.State == System.Data.ConnectionState.Closed)
            {
                con.Open();
            }
            columnName = ds.Tables[0].Columns[cntCo].ColumnName.ToString();
            int i = 0, j = 0;
            // ODBC binds the ? marker by position, so the parameter name added below plays no
            // part; the original column name is the key.
            OdbcCommand cmd4 = new OdbcCommand("select controlname from Reportcontrolmaster where controlid=?", con);
            cmd4.Parameters.AddWithValue("@controlid", columnName);
            string column = (string)cmd4.ExecuteScalar();
            // ExecuteScalar returns null when no row matches, and the column then keeps its
            // current name unless a rewrite below applies.
            if (column != null)
            {
                ds.Tables[0].Columns[cntCo].ColumnName = column;
            }
            // Removes the first brace-enclosed segment, and any repeat of it: for "{ab}Sales", j =
            // 0 and i = 3, so s1 = "{ab}" and the name becomes "Sales".
            if (columnName.StartsWith("{"))
            {
                string s1 = "";
                i = columnName.IndexOf("}");
                j = columnName.IndexOf("{");
                s1 = columnName.Substring(j, (i + 1 - j));
                columnName = columnName.Replace(s1, "");
                ds.Tables[0].Columns[cntCo].ColumnName = columnName;
            }
            if ((columnName.IndexOf(":{")) > 0 && (columnName.LastIndexOf(":") == 0))
            {
                i = columnName.IndexOf(":");
                string s1 = columnName.Substring(i + 1);
                columnName = s1;
                s1 = columnName.Replace(columnName.Substring(columnName.IndexOf(":{") + 1, 4), "");
                columnName = s1;
                ds.Tables[0].Columns[cntCo].ColumnName = s1;
            }
            else if ((columnName.IndexOf(":{")) >= 0)
            {
                string s1 = "";
                // Each ":{...}" segment becomes a dash, and a leading dash is trimmed:
                // "Qty:{x}Jan:{y}" becomes "Qty-Jan:{y}" and then "Qty-Jan-".
                while ((columnName.IndexOf(":{")) >= 0)
                {
                    i = columnName.IndexOf("}");
                    j = columnName.IndexOf(":{");
                    s1 = columnName.Substring(j, (i + 1 - j));
                    columnName = columnName.Replace(s1, "-");
                    if (columnName.IndexOf("-") == 0)
                    {
                        i = columnName.IndexOf("-");
                        s1 = columnName.Substring(i + 1);
                        columnName = s1;
                    }
                }
                // s1 is always ":", so Replace removes every colon on the first pass and this loop
                // runs once.
                while ((columnName.IndexOf(":")) >= 0)
                {
                    s1 = columnName.Substring(columnName.IndexOf(":"), 1);
                    s1 = columnName.Replace(s1, "");
                    columnName = s1;
                }
                ds.Tables[0].Columns[cntCo].ColumnName = (columnName);
            }
            else if ((columnName.IndexOf(":")) >= 0)
            {
                string s1 = "";
                // Plain colons become dashes: "Region:Zone" gives "Region-Zone", and ":Total"
                // gives "-Total", which is trimmed below to "Total".
                while ((columnName.IndexOf(":")) >= 0)
                {
                    s1 = columnName.Substring(columnName.IndexOf(":"), 1);
                    s1 = columnName.Replace(s1, "-");
                    columnName = s1;
                }
                if (columnName.IndexOf("-") == 0)
                {
                    i = columnName.IndexOf("-");
                    s1 = columnName.Substring(i + 1);
                    columnName = (s1);
                }
                // On both paths s1 holds the final name, whether it was last set by the replace
                // loop or by the trim.
                ds.Tables[0].Columns[cntCo].ColumnName = (s1);
            }
            #endregion
        }

        // Records progress in the session for error reporting, just before AcceptChanges commits
        // the renamed columns.
        Session["ErrorPosition"] = "Before AcceptChanges()";
        ds.Tables[0].AcceptChanges();
    }
}
