using System.Data;
using System.Text;
using System.Web;

namespace CLImport
{
    // DashBoard_Excel_Specific and DashBoard_Excel_Generic, which 273's CurrentSalesStatus calls and no part
    // holds, written from their caller: the report's rows (the department-specific or the generic
    // procedure's result) as the HTML table that the page shows in its report label.
    public partial class TestMailImport
    {
        public string DashBoard_Excel_Specific(string title, DataSet ds)
        {
            return DashBoardTable(title, ds);
        }

        public string DashBoard_Excel_Generic(string title, DataSet ds)
        {
            return DashBoardTable(title, ds);
        }

        private string DashBoardTable(string title, DataSet ds)
        {
            StringBuilder html = new StringBuilder();
            if (!string.IsNullOrEmpty(title))
            {
                html.Append("<b>" + HttpUtility.HtmlEncode(title) + "</b>");
            }
            foreach (DataTable table in ds.Tables)
            {
                html.Append("<table border='1'><tr>");
                foreach (DataColumn column in table.Columns)
                {
                    html.Append("<th>" + HttpUtility.HtmlEncode(column.ColumnName) + "</th>");
                }
                html.Append("</tr>");
                foreach (DataRow row in table.Rows)
                {
                    html.Append("<tr>");
                    foreach (DataColumn column in table.Columns)
                    {
                        html.Append("<td>" + HttpUtility.HtmlEncode(row[column].ToString()) + "</td>");
                    }
                    html.Append("</tr>");
                }
                html.Append("</table>");
            }
            return html.ToString();
        }
    }
}
